/*
 * Builds the root CompareNode of a comparison tree from the given FolderCompareOptions.
 */
namespace Devart.FolderCompare
{
	public interface ITreeProvider
	{
		CompareNode PrepareTree( FolderCompareOptions options );
	}
}
