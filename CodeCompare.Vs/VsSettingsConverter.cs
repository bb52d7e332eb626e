/*
 * Type converters that return a default value instead of throwing when the base conversion fails:
 * 0 for integers and false for booleans.
 */
using System;
using System.ComponentModel;
using System.Globalization;

internal sealed class TolerantInt32Converter : Int32Converter
{
  public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
  {
    try
    {
      return base.ConvertFrom(context, culture, value);
    }
    catch
    {
      // Any exception from the base conversion, whatever its cause, turns into 0.
      return (Int32)0;
    }
  }
}

internal sealed class TolerantBooleanConverter : BooleanConverter
{
  public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
  {
    try
    {
      return base.ConvertFrom(context, culture, value);
    }
    catch
    {
      // Likewise, any failed conversion yields false.
      return (Boolean)false;
    }
  }
}
