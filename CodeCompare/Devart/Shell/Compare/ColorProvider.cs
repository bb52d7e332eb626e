using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.CodeCompare;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// The colour palette of the comparison views. Subclasses fill it in SetColors; UpdateColors
	/// rebuilds it and raises Changed. While the palette is being filled, GetColor reads the
	/// palette in use (or the defaults on the first build). The block colours are those of the
	/// colour options, and a change of those options rebuilds the palette.
	/// </summary>
	public abstract class ColorProvider
	{
		private Dictionary<ColorIndex, Color> colors;
		private readonly Dictionary<ColorIndex, Pen> pens = new Dictionary<ColorIndex, Pen>();
		private bool building;

		public event EventHandler Changed;

		protected ColorProvider()
		{
			GlobalServices.OptionsStorage.GetOptions<CompareOptions>().OptionChanged += delegate { this.UpdateColors(); };
		}

		protected abstract void SetColors(Dictionary<ColorIndex, Color> colors);

		public Color GetColor(ColorIndex index)
		{
			if (this.colors == null && !this.building)
				this.Build();
			Color color;
			if (this.colors != null && this.colors.TryGetValue(index, out color))
				return color;
			return GetDefaultColor(index);
		}

		public Pen GetPen(ColorIndex index)
		{
			Pen pen;
			if (!this.pens.TryGetValue(index, out pen))
			{
				pen = new Pen(this.GetColor(index));
				this.pens.Add(index, pen);
			}
			return pen;
		}

		public virtual Color GetDocumentBackgroundColor()
		{
			return SystemColors.Window;
		}

		public void UpdateColors()
		{
			this.Build();
			EventHandler handler = this.Changed;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		public static bool IsDarkColor(Color color)
		{
			return color.GetBrightness() < 0.5f;
		}

		/// <summary>Lays the colour, by its alpha, over the opaque background.</summary>
		public static Color AlphaBlend(Color background, Color color)
		{
			int a = color.A;
			return Color.FromArgb(
				(color.R * a + background.R * (255 - a)) / 255,
				(color.G * a + background.G * (255 - a)) / 255,
				(color.B * a + background.B * (255 - a)) / 255);
		}

		private void Build()
		{
			Dictionary<ColorIndex, Color> fresh = new Dictionary<ColorIndex, Color>();
			this.building = true;
			try
			{
				this.SetColors(fresh);
			}
			finally
			{
				this.building = false;
			}
			CompareOptions options = GlobalServices.OptionsStorage.GetOptions<CompareOptions>();
			fresh[ColorIndex.ModifiedBackground] = options.ModifiedColor;
			fresh[ColorIndex.NewBackground] = options.NewColor;
			fresh[ColorIndex.MissingBackground] = options.MissingColor;
			this.colors = fresh;
			foreach (Pen pen in this.pens.Values)
				pen.Dispose();
			this.pens.Clear();
		}

		private static Color GetDefaultColor(ColorIndex index)
		{
			string name = index.ToString();
			if (name.IndexOf("Text", StringComparison.Ordinal) >= 0 || name.IndexOf("Foreground", StringComparison.Ordinal) >= 0)
				return SystemColors.WindowText;
			if (name.IndexOf("Line", StringComparison.Ordinal) >= 0 || name.IndexOf("Border", StringComparison.Ordinal) >= 0 || name.IndexOf("Separator", StringComparison.Ordinal) >= 0)
				return SystemColors.ControlDark;
			return SystemColors.Window;
		}
	}
}
