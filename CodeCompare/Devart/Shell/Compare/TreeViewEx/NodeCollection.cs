/*
 * Holds an ordered list of nodes: either a view's roots, with the view set and no owner node, or
 * one node's children, with the owner node set. Add and InsertAfter go through Insert, which first
 * detaches the node from any collection it is in and then sets its Owner, so a node sits in at
 * most one collection. Remove and Clear tell the view before clearing Owner, so the view can drop
 * focus and selection under the removed node. Each change asks the view, when there is one, to
 * redo its layout.
 */
using System.Collections;
using System.Collections.Generic;

namespace Devart.Shell.Compare.TreeViewEx
{
	/// <summary>
	/// Child nodes of a node, or the root nodes of a view.
	/// </summary>
	public class NodeCollection : IEnumerable<Node>
	{
		private readonly TreeListView view;
		private readonly List<Node> items = new List<Node>();

		internal NodeCollection(TreeListView view, Node ownerNode)
		{
			this.view = view;
			OwnerNode = ownerNode;
		}

		public Node OwnerNode { get; private set; }

		public TreeListView TreeView
		{
			// The roots collection holds its view itself; a child collection reaches the view
			// through its owner node, so it gives null until that node is in a view.
			get { return view ?? (OwnerNode != null ? OwnerNode.TreeView : null); }
		}

		public int Count
		{
			get { return items.Count; }
		}

		public Node this[int index]
		{
			get { return items[index]; }
		}

		public Node FirstNode
		{
			get { return items.Count > 0 ? items[0] : null; }
		}

		public Node LastNode
		{
			get { return items.Count > 0 ? items[items.Count - 1] : null; }
		}

		public int IndexOf(Node node)
		{
			return items.IndexOf(node);
		}

		public void Add(Node node)
		{
			Insert(items.Count, node);
		}

		/// <summary>
		/// Puts node right after nodeAfter; first when nodeAfter is null or not in this collection.
		/// </summary>
		public void InsertAfter(Node node, Node nodeAfter)
		{
			// Example: items A, B, C and InsertAfter(x, B) gives index 2, so x lands between B and
			// C; a nodeAfter that is not in the list gives IndexOf -1 plus 1, which is 0.
			int index = nodeAfter == null ? 0 : (nodeAfter == LastNode ? items.Count : items.IndexOf(nodeAfter) + 1);
			Insert(index, node);
		}

		public void Insert(int index, Node node)
		{
			node.RemoveFromParent();
			node.Owner = this;
			items.Insert(index, node);
			OnChanged();
		}

		public void Remove(Node node)
		{
			if (items.Remove(node))
			{
				TreeListView treeView = TreeView;
				if (treeView != null)
				{
					treeView.OnNodeRemoved(node);
				}
				node.Owner = null;
				OnChanged();
			}
		}

		public void Clear()
		{
			TreeListView treeView = TreeView;
			foreach (Node node in items)
			{
				if (treeView != null)
				{
					treeView.OnNodeRemoved(node);
				}
				node.Owner = null;
			}
			items.Clear();
			OnChanged();
		}

		public void BeginUpdate()
		{
			TreeListView treeView = TreeView;
			if (treeView != null)
			{
				treeView.BeginUpdate();
			}
		}

		public void EndUpdate()
		{
			TreeListView treeView = TreeView;
			if (treeView != null)
			{
				treeView.EndUpdate();
			}
		}

		/// <summary>
		/// Position of the node among the rows its view shows; -1 when it is not shown.
		/// </summary>
		public static int GetVisibleNodeIndex(Node node)
		{
			TreeListView treeView = node.TreeView;
			return treeView != null ? treeView.GetVisibleIndex(node) : -1;
		}

		private void OnChanged()
		{
			TreeListView treeView = TreeView;
			if (treeView != null)
			{
				treeView.InvalidateLayout();
			}
		}

		public IEnumerator<Node> GetEnumerator()
		{
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
