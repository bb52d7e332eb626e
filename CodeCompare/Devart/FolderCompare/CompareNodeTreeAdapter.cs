namespace Devart.FolderCompare
{
	using System.Collections.Generic;

	public class CompareNodeTreeAdapter : ITreeAdapter<CompareNode>
	{
		public CompareNodeTreeAdapter()
		{
		}

		public static CompareNodeTreeAdapter Instance = new CompareNodeTreeAdapter();

		#region ITreeAdapter Members

		CompareNode ITreeAdapter<CompareNode>.GetParent(CompareNode item)
		{
			return item.ParentNode;
		}

		IList<CompareNode> ITreeAdapter<CompareNode>.GetChildren(CompareNode item)
		{
			IFolderNode folderNode = item as IFolderNode;
			if (folderNode != null)
			{
				return folderNode.Children;
			}

			// Non-folder nodes return null, not an empty list.
			return null;
		}
		#endregion

		/// <summary>
		/// Determines whether the specified node is container.
		/// </summary>
		/// <param name="node">The node.</param>
		/// <returns>
		/// 	<b>true</b> if the specified node is container; otherwise, <b>false</b>.
		/// </returns>
		public bool IsContainer(CompareNode node)
		{
			return node is IFolderNode;
		}
	}
}
