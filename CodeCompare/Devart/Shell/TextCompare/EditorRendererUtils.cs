using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using MergeButtonState = Devart.FolderCompare.MergeButtonState;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// The merge button images of the diff renderers: one strip of 16x16 images, for each sync
	/// mode the three states of the source side, then those of the other side.
	/// </summary>
	public static class EditorRendererUtils
	{
		/// <summary>
		/// The images are not in the sources: a blank strip of the expected size (24 images)
		/// stands in for them.
		/// </summary>
		public static Stream GetMergeBitmapsStream()
		{
			MemoryStream stream = new MemoryStream();
			using (Bitmap strip = new Bitmap(24 * 16, 16))
				strip.Save(stream, ImageFormat.Png);
			stream.Position = 0;
			return stream;
		}

		/// <summary>The same layout per sync mode as the folder comparison's merge buttons.</summary>
		public static int GetMergeBitmapIndex(SyncMode syncMode, MergeButtonState buttonState, bool isSource)
		{
			return (int)syncMode * 6 + TreeViewHelpers.GetMergeButtonImageIndex(buttonState, isSource);
		}
	}
}
