using System.Drawing;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// The palette of the difference map: its marks are small, so they are drawn opaque.
	/// </summary>
	public sealed class MapDiffPalette : GdiPlusDiffPalette
	{
		public static new readonly MapDiffPalette Instance = new MapDiffPalette();

		protected override Brush CreateBrush(Color color)
		{
			return base.CreateBrush(color.A == 0 ? color : Color.FromArgb(255, color));
		}
	}
}
