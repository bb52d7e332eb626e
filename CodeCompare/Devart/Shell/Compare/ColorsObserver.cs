using System;
using System.Collections.Generic;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Recolours the registered palettes when a colour provider changes (a theme change or the
	/// colour options).
	/// </summary>
	public class ColorsObserver
	{
		private readonly List<DiffPalette> palettes = new List<DiffPalette>();

		public void RegisterDiffPalette(DiffPalette palette)
		{
			this.palettes.Add(palette);
		}

		public void RegisterColorProvider(ColorProvider colorProvider)
		{
			colorProvider.Changed += this.ColorProvider_Changed;
		}

		private void ColorProvider_Changed(object sender, EventArgs e)
		{
			foreach (DiffPalette palette in this.palettes)
				palette.UpdateColors((ColorProvider)sender);
		}
	}
}
