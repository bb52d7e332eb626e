/*
 * StringConverter whose ConvertFrom swallows any exception and returns an empty string, so bad
 * input never throws to the caller.
 */
using System;
using System.ComponentModel;
using System.Globalization;

internal sealed class SafeStringConverter : StringConverter
{
  public SafeStringConverter()
  {
  }

  public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
  {
    try
    {
      return base.ConvertFrom(context, culture, value);
    }
    catch
    {
      return String.Empty;
    }
  }
}
