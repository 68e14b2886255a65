/*
 * Converts a chart value to Visibility, hiding elements bound to zero and showing them otherwise;
 * converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls.DataVisualization;
using System.Windows.Data;

namespace LanvaTo.Controls.LabeledPieChart
{
  public class DoubleToVisibilityConverter : IValueConverter
  {
    #region IValueConverter Members

    public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
    {
      // Unboxing needs a boxed double, so a bound int or null throws. Only an exact 0 collapses,
      // so 0.0001 stays visible.
      double v = (double)value;
      if( v == 0 )
        return Visibility.Collapsed;
      else
        return Visibility.Visible;
    }

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
    {
      throw new NotSupportedException();
    }
    #endregion
  }
}
