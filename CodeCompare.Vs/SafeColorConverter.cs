/*
 * ColorConverter whose ConvertFrom never throws: any failure during conversion returns Color.Black
 * instead.
 */
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

internal sealed class SafeColorConverter : ColorConverter
{
  public SafeColorConverter()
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
      return Color.Black;
    }
  }
}
