/*
 * Supplies WPF pens and brushes for the diff palette by converting System.Drawing colors, alpha
 * included, into solid WPF brushes, with one shared Instance.
 */
using System.Drawing;
using System.Windows.Media;

namespace Devart.Shell.TextCompare
{
  public sealed class WpfDiffPalette : DiffPalette<System.Windows.Media.Pen, System.Windows.Media.Brush>
  {
    public static readonly WpfDiffPalette Instance = new WpfDiffPalette();

    public WpfDiffPalette()
    {
    }

    protected override System.Windows.Media.Brush CreateBrush(System.Drawing.Color color)
    {
      return new SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B));
    }

    /// <summary>
    /// The pen gets a fresh brush of the same color and the integer width as its thickness.
    /// </summary>
    protected override System.Windows.Media.Pen CreatePen(System.Drawing.Color color, int width)
    {
      return new System.Windows.Media.Pen(CreateBrush(color), width);
    }
  }
}
