/*
 * Turns any value whose string form parses as a boolean into Visible or Collapsed, and returns
 * null for anything else, including null; ConvertBack always throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Resources;

namespace Devart.CodeCompare.Vs
{
  public sealed class BoolToVisibilityConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      bool boolValue = true;

      if (!bool.TryParse(value?.ToString(), out boolValue)) return null;

      return boolValue ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
