using System.Windows.Forms;

namespace Devart.Shell
{
	/// <summary>The shell's shared image list, indexed by image id.</summary>
	public interface IImageService
	{
		ImageList ImageList { get; }

		int GetImageIndex(int imageId);
	}
}
