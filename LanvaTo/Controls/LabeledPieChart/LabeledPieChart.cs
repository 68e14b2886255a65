/*
 * A pie chart control built on the toolkit's Chart that supplies its own default style and expects
 * a PieChartLabelArea template part.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;

namespace LanvaTo.Controls.LabeledPieChart {
    [TemplatePart(Name = "LabelArea_PART", Type = typeof(PieChartLabelArea))]
    public class LabeledPieChart : Chart {
        /// <summary>
        /// Overriding the style key makes WPF apply the style registered for LabeledPieChart
        /// instead of Chart's.
        /// </summary>
        static LabeledPieChart() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LabeledPieChart),
                new FrameworkPropertyMetadata(typeof(LabeledPieChart)));
        }
        public LabeledPieChart() { }
    }
}
