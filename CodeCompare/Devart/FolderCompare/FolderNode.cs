/*
 * Folder entry of the comparison tree: a CompareNode that holds its child nodes in a mutable list
 * exposed as Children.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.CodeCompare;

namespace Devart.FolderCompare
{
	public class FolderNode : CompareNode, IFolderNode
	{
		private readonly List<CompareNode> _nodes = new List<CompareNode>();

		public FolderNode(string name)
			: base(name)
		{
		}
		
		public IList<CompareNode> Children
		{
			get { return _nodes; }
		}
	}
}
