using System.Drawing;

namespace Devart.Shell.Compare
{
	/// <summary>Colours used where no palette gives one.</summary>
	public static class DefaultColors
	{
		public static readonly Color LightThemeGridLineColor = Color.FromArgb(226, 226, 226);
	}
}
