using System.Drawing;

namespace Devart.Shell.Compare
{
	/// <summary>Colours used where no palette gives one.</summary>
	public static class DefaultColors
	{
		public static readonly Color LightThemeGridLineColor = Color.FromArgb(226, 226, 226);

		public static readonly Color DefaultModifiedBlockColor = Color.FromArgb(206, 226, 255);

		public static readonly Color DefaultNewBlockColor = Color.FromArgb(208, 242, 208);

		public static readonly Color DefaultMissingBlockColor = Color.FromArgb(255, 214, 214);
	}
}
