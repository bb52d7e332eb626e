using System;
using System.Drawing;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Colours the compare panes paint differences with: changed, added and removed lines, the
	/// changed characters inside a line, and the links between the panes. Through IDiffPalette
	/// Modified, New and Missing are the changed, added and removed lines.
	/// </summary>
	public class DiffPalette : IDiffPalette
	{
		private static readonly DiffPalette defaultPalette = new DiffPalette();

		public static DiffPalette Default
		{
			get { return defaultPalette; }
		}

		/// <summary>
		/// Takes the changed, added and removed line colours from the provider's block colours, laid
		/// by their alpha over the document background; Changed is raised once if one differed.
		/// </summary>
		public void UpdateColors(ColorProvider colorProvider)
		{
			Color background = colorProvider.GetDocumentBackgroundColor();
			this.BeginUpdate();
			this.SetColor(DiffPaletteColors.Modified, ColorProvider.AlphaBlend(background, colorProvider.GetColor(ColorIndex.ModifiedBackground)));
			this.SetColor(DiffPaletteColors.New, ColorProvider.AlphaBlend(background, colorProvider.GetColor(ColorIndex.NewBackground)));
			this.SetColor(DiffPaletteColors.Missing, ColorProvider.AlphaBlend(background, colorProvider.GetColor(ColorIndex.MissingBackground)));
			this.EndUpdate();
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

		private int updateCount;
		private bool changed;

		public event EventHandler Changed;

		public void BeginUpdate()
		{
			this.updateCount++;
		}

		/// <summary>The outermost EndUpdate raises Changed once if a colour differed.</summary>
		public void EndUpdate()
		{
			if (--this.updateCount > 0 || !this.changed)
				return;
			this.changed = false;
			this.OnChanged();
		}

		public Color GetColor(DiffPaletteColors item)
		{
			if (item == DiffPaletteColors.New)
				return this.AddedLine;
			return item == DiffPaletteColors.Missing ? this.RemovedLine : this.ChangedLine;
		}

		public void SetColor(DiffPaletteColors item, Color color)
		{
			this.BeginUpdate();
			if (this.GetColor(item) != color)
			{
				this.changed = true;
				if (item == DiffPaletteColors.New)
					this.AddedLine = color;
				else if (item == DiffPaletteColors.Missing)
					this.RemovedLine = color;
				else
					this.ChangedLine = color;
			}
			this.EndUpdate();
		}

		protected virtual void OnChanged()
		{
			EventHandler handler = this.Changed;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}
}
