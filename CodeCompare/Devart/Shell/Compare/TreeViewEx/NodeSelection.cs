/*
 * Keeps each selected node once, in the order it was added, and calls the view's
 * OnSelectionChanged only when Add, Remove or Clear really change the list; a null or already
 * selected node is ignored.
 */
using System.Collections;
using System.Collections.Generic;

namespace Devart.Shell.Compare.TreeViewEx
{
	/// <summary>
	/// The selected nodes of a view, in the order they were selected.
	/// </summary>
	public class NodeSelection : IEnumerable<Node>
	{
		private readonly TreeListView view;
		private readonly List<Node> items = new List<Node>();

		internal NodeSelection(TreeListView view)
		{
			this.view = view;
		}

		public int Count
		{
			get { return items.Count; }
		}

		public Node this[int index]
		{
			get { return items[index]; }
		}

		public bool Contains(Node node)
		{
			return items.Contains(node);
		}

		public void Add(Node node)
		{
			if (node != null && !items.Contains(node))
			{
				items.Add(node);
				// The view repaints and raises SelectionChanged once for each node added.
				view.OnSelectionChanged();
			}
		}

		public void Remove(Node node)
		{
			if (items.Remove(node))
			{
				view.OnSelectionChanged();
			}
		}

		public void Clear()
		{
			if (items.Count > 0)
			{
				items.Clear();
				view.OnSelectionChanged();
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
