/*
 * Maps a pie slice index to a Background brush from the chart palette, which is passed as the
 * converter parameter; converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls.DataVisualization;
using System.Windows.Data;

namespace LanvaTo.Controls.LabeledPieChart
{
  public class PieColorConverter : IValueConverter
  {
    #region IValueConverter Members

    public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
    {
      ResourceDictionaryCollection chartColors = parameter as ResourceDictionaryCollection;
      int index = (int)value;

      // The index wraps around the palette: with five entries, index 7 picks entry 7 % 5 = 2.
      return chartColors[index % chartColors.Count][ "Background" ];
    }

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
    {
      throw new NotSupportedException();
    }
    #endregion
  }
}
