/*
 * One-way WPF value converter that shows an element for true and collapses it for false. Any value
 * whose text parses as a boolean works, including strings like "True". Null or unparsable input
 * returns null, and ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Devart.CodeCompare.Vs
{
  /// <summary>
  /// Converts a boolean value into Visible or Collapsed.
  /// </summary>
  public sealed class BoolToVisibilityConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      bool visible = true;
      if (value == null || !bool.TryParse(value.ToString(), out visible))
      {
        return null;
      }
      return visible ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
