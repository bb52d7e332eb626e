/*
 * Node metadata helpers: clear a node's info, and check a file's length or a node's modified date.
 */
namespace Devart.FolderCompare
{
	public interface INodeInfoProvider
	{
		void ClearInfo(CompareNode node);
		bool CheckFileNodeLength(IFileNode node);
		bool CheckNodeModifiedDate( CompareNode node );
	}
}
