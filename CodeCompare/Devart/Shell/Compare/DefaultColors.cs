using System.Drawing;

namespace Devart.Shell.Compare
{
	/// <summary>Colours used where no palette gives one.</summary>
	public static class DefaultColors
	{
		public static readonly Color LightThemeGridLineColor = Color.FromArgb(226, 226, 226);

		/// <summary>Block colours of a comparison; their alpha is the block's transparency.</summary>
		public static readonly Color DefaultModifiedBlockColor = Color.FromArgb(48, 0, 102, 255);
		public static readonly Color DefaultMissingBlockColor = Color.FromArgb(48, 255, 0, 0);
		public static readonly Color DefaultNewBlockColor = Color.FromArgb(48, 0, 170, 0);
		public static readonly Color DefaultMovedBlockColor = Color.FromArgb(48, 160, 100, 0);
		public static readonly Color LightThemeBlockBorderColor = Color.FromArgb(160, 160, 160);
	}
}
