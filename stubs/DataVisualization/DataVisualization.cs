// Stand-in for the WPF Toolkit charting library (System.Windows.Controls.DataVisualization):
// only the members LanvaTo's LabeledPieChart uses. Chart draws what its style's template holds.
using System.Collections.ObjectModel;

namespace System.Windows.Controls.DataVisualization
{
    /// <summary>
    /// A palette: one ResourceDictionary per slice colour.
    /// </summary>
    public class ResourceDictionaryCollection : Collection<ResourceDictionary>
    {
    }
}

namespace System.Windows.Controls.DataVisualization.Charting
{
    /// <summary>
    /// The base control of a chart.
    /// </summary>
    public class Chart : Control
    {
    }
}
