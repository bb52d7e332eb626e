using System.Drawing;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Colours the compare panes paint differences with: changed, added and removed lines, the
	/// changed characters inside a line, and the links between the panes.
	/// </summary>
	public class DiffPalette
	{
		private static readonly DiffPalette defaultPalette = new DiffPalette();

		public static DiffPalette Default
		{
			get { return defaultPalette; }
		}

		/// <summary>
		/// Takes the changed, added and removed line colours from the provider's block colours, laid
		/// by their alpha over the document background.
		/// </summary>
		public void UpdateColors(ColorProvider colorProvider)
		{
			Color background = colorProvider.GetDocumentBackgroundColor();
			this.ChangedLine = ColorProvider.AlphaBlend(background, colorProvider.GetColor(ColorIndex.ModifiedBackground));
			this.AddedLine = ColorProvider.AlphaBlend(background, colorProvider.GetColor(ColorIndex.NewBackground));
			this.RemovedLine = ColorProvider.AlphaBlend(background, colorProvider.GetColor(ColorIndex.MissingBackground));
		}

		public Color ChangedLine = Color.FromArgb(255, 232, 242, 255);
		public Color SimilarLine = Color.FromArgb(255, 240, 240, 225);
		public Color AddedLine = Color.FromArgb(255, 220, 246, 220);
		public Color RemovedLine = Color.FromArgb(255, 250, 222, 222);
		public Color InlineChange = Color.FromArgb(255, 160, 200, 255);
		public Color SelectedBlock = Color.FromArgb(255, 255, 236, 160);
		public Color Conflict = Color.FromArgb(255, 255, 190, 150);
		public Color Link = Color.FromArgb(255, 150, 170, 200);
		public Color MovedBlock = DefaultColors.DefaultMovedBlockColor;
	}
}
