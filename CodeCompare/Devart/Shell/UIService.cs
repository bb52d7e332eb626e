using System.Drawing;

namespace Devart.Shell
{
	/// <summary>
	/// Images of the shell's UI. No image files ship with this build, so each is a blank 16×16
	/// bitmap.
	/// </summary>
	public static class UIService
	{
		public static Bitmap GetBitmap(ImageUI image)
		{
			return new Bitmap(16, 16);
		}
	}
}
