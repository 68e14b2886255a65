using System.Windows.Controls;

namespace LanvaTo.Controls.LabeledPieChart
{
    /// <summary>
    /// The panel of LabeledPieChart's template that holds the slice labels.
    /// </summary>
    public class PieChartLabelArea : Canvas
    {
    }
}
