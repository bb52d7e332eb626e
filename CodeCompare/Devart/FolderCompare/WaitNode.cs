using System.Collections.Generic;

namespace Devart.FolderCompare
{
	/// <summary>
	/// A CompareNode that also acts as a folder node; each read of Children returns a new empty
	/// list.
	/// </summary>
	public class WaitNode : CompareNode, IFolderNode
	{
		public WaitNode( string name ) : base(name)
		{
		}

		#region IFolderNode Members

		public IList<CompareNode> Children
		{
			get { return new List<CompareNode>();; }
		}

		#endregion
	}

}
