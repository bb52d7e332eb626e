using System.Drawing;
using System.IO;

namespace Devart.Shell.Compare.TreeViewEx
{
	/// <summary>
	/// A row of equally sized images cut from one bitmap.
	/// </summary>
	public class ImageStrip
	{
		private readonly Image[] images;

		public ImageStrip(Stream stream, int imageWidth, int imageHeight)
		{
			Bitmap strip = new Bitmap(stream);
			int count = imageWidth > 0 ? strip.Width / imageWidth : 0;
			images = new Image[count];
			for (int i = 0; i < count; i++)
			{
				images[i] = strip.Clone(new Rectangle(i * imageWidth, 0, imageWidth, System.Math.Min(imageHeight, strip.Height)), strip.PixelFormat);
			}
		}

		public int Count
		{
			get { return images.Length; }
		}

		/// <summary>
		/// Null for an index outside the strip.
		/// </summary>
		public Image this[int index]
		{
			get { return index >= 0 && index < images.Length ? images[index] : null; }
		}
	}
}
