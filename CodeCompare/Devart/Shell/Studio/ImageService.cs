using System.Collections.Generic;
using System.Windows.Forms;

namespace Devart.Shell.Studio
{
	/// <summary>
	/// The shared image list. Images are added under their image id; an id with no image gives
	/// index -1.
	/// </summary>
	public sealed class ImageService : IImageService
	{
		private readonly ImageList imageList = new ImageList();
		private readonly Dictionary<int, int> indexes = new Dictionary<int, int>();

		public ImageList ImageList
		{
			get { return this.imageList; }
		}

		public int GetImageIndex(int imageId)
		{
			int index;
			return this.indexes.TryGetValue(imageId, out index) ? index : -1;
		}
	}
}
