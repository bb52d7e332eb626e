/*
 * Converts a colour to hue, saturation and luminosity with the framework's colour getters, and
 * back with the HSL-to-RGB formula, so those values can be changed in between.
 */
using System;
using System.Drawing;

namespace Devart.Common
{
	/// <summary>A colour as hue, saturation and luminosity (each 0..1), alpha kept.</summary>
	public class HslColor
	{
		private readonly int alpha;

		public HslColor(Color color)
		{
			this.alpha = color.A;
			this.Hue = color.GetHue() / 360f;
			this.Saturation = color.GetSaturation();
			this.Luminosity = color.GetBrightness();
		}

		public float Hue { get; set; }

		public float Saturation { get; set; }

		/// <summary>Clamped to 0..1 when the colour is made.</summary>
		public float Luminosity { get; set; }

		public Color ToColor()
		{
			float l = Math.Max(0f, Math.Min(1f, this.Luminosity));
			float s = Math.Max(0f, Math.Min(1f, this.Saturation));
			if (s == 0f)
			{
				int grey = (int)Math.Round(l * 255);
				return Color.FromArgb(this.alpha, grey, grey, grey);
			}
			// Red (hue 0, s 1, l 0.5) gives q 1 and p 0, and the channels at hue offsets +1/3, 0
			// and -1/3 come out 255, 0 and 0.
			float q = l < 0.5f ? l * (1 + s) : l + s - l * s;
			float p = 2 * l - q;
			return Color.FromArgb(this.alpha, ToByte(p, q, this.Hue + 1f / 3), ToByte(p, q, this.Hue), ToByte(p, q, this.Hue - 1f / 3));
		}

		private static int ToByte(float p, float q, float t)
		{
			// A hue offset is wrapped once back into 0..1, so -1/3 becomes 2/3.
			if (t < 0)
				t += 1;
			if (t > 1)
				t -= 1;
			float value = t < 1f / 6 ? p + (q - p) * 6 * t : t < 0.5f ? q : t < 2f / 3 ? p + (q - p) * (2f / 3 - t) * 6 : p;
			return (int)Math.Round(value * 255);
		}
	}
}
