/*
 * Supplies GDI+ solid brushes and pens so that the base palette can cache them per colour;
 * Instance is one palette shared by all callers.
 */
using System.Drawing;

namespace Devart.Shell.Compare
{
	/// <summary>The difference palette for drawing with GDI+ (System.Drawing).</summary>
	public class GdiPlusDiffPalette : DiffPalette<Pen, Brush>
	{
		public static readonly GdiPlusDiffPalette Instance = new GdiPlusDiffPalette();

		protected override Brush CreateBrush(Color color)
		{
			return new SolidBrush(color);
		}

		protected override Pen CreatePen(Color color, int width)
		{
			return new Pen(color, width);
		}
	}
}
