using System;
using System.Collections.Generic;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Recolours the registered palettes when a colour provider changes (a theme change): their
	/// added and removed colours become the provider's new and missing backgrounds.
	/// </summary>
	public class ColorsObserver
	{
		private readonly List<IDiffPalette> palettes = new List<IDiffPalette>();

		public void RegisterDiffPalette(IDiffPalette palette)
		{
			this.palettes.Add(palette);
		}

		public void RegisterColorProvider(ColorProvider colorProvider)
		{
			colorProvider.Changed += this.ColorProvider_Changed;
		}

		private void ColorProvider_Changed(object sender, EventArgs e)
		{
			ColorProvider colorProvider = (ColorProvider)sender;
			foreach (IDiffPalette palette in this.palettes)
			{
				palette.BeginUpdate();
				palette.SetColor(DiffPaletteColors.New, colorProvider.GetColor(ColorIndex.NewBackground));
				palette.SetColor(DiffPaletteColors.Missing, colorProvider.GetColor(ColorIndex.MissingBackground));
				palette.EndUpdate();
			}
		}
	}
}
