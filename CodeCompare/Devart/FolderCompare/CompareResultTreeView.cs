using System;
using System.Collections.Generic;
using Devart.Shell.Compare.TreeViewEx;

namespace Devart.FolderCompare
{
	/// <summary>
	/// The two result trees of a folder comparison taken together: fills them, keeps their
	/// expansion and scrolling in step, and selects, renames, refreshes and merges rows.
	/// </summary>
	public sealed class CompareResultTreeView
	{
		private readonly FolderCompareControl _control;
		private bool _mirroring;

		internal CompareResultTreeView(FolderCompareControl control)
		{
			_control = control;
		}

		private IEnumerable<FCTreeListView> Trees
		{
			get { return new FCTreeListView[] { _control.SourceTree, _control.TargetTree }; }
		}

		private FCTreeListView OtherTree(FCTreeListView tree)
		{
			return tree == _control.SourceTree ? _control.TargetTree : _control.SourceTree;
		}

		#region Filling and keeping in step

		/// <summary>
		/// Rebuilds both trees from newResult. What was expanded under oldResult is put back; a
		/// first result is opened as the options ask.
		/// </summary>
		internal void Fill(FolderComparerResult oldResult, FolderComparerResult newResult)
		{
			_mirroring = true;
			try
			{
				bool isSource = true;
				foreach (FCTreeListView tree in Trees)
				{
					tree.SaveContext(oldResult);
					tree.UpdateNodes(newResult, isSource);
					if (oldResult != null)
					{
						tree.RestoreContext(oldResult, newResult);
					}
					else if (_control.Options.ExpandModifiedAutomatically)
					{
						tree.ExpandNonIdenticalNodes(_control.Options.ExpandModifiedToLevel);
					}
					tree.ClearContext();
					isSource = false;
				}
				MirrorExpandAll(_control.SourceTree.Nodes, _control.TargetTree.Nodes);
			}
			finally
			{
				_mirroring = false;
			}
		}

		private static void MirrorExpandAll(NodeCollection source, NodeCollection target)
		{
			for (int i = 0; i < source.Count && i < target.Count; i++)
			{
				target[i].Expanded = source[i].Expanded;
				MirrorExpandAll(source[i].Nodes, target[i].Nodes);
			}
		}

		/// <summary>
		/// Both trees are built from the same result in the same order, so a row is found in the
		/// other tree by its position under each parent.
		/// </summary>
		private static Node FindTwin(Node node, FCTreeListView other)
		{
			List<int> positions = new List<int>();
			for (Node current = node; current != null; current = current.Parent)
			{
				positions.Insert(0, current.Owner.IndexOf(current));
			}
			NodeCollection collection = other.Nodes;
			Node twin = null;
			foreach (int position in positions)
			{
				if (position < 0 || position >= collection.Count)
				{
					return null;
				}
				twin = collection[position];
				collection = twin.Nodes;
			}
			return twin;
		}

		internal void MirrorExpand(FCTreeListView tree, Node node)
		{
			if (_mirroring || node.Owner == null)
			{
				return;
			}
			_mirroring = true;
			try
			{
				Node twin = FindTwin(node, OtherTree(tree));
				if (twin != null)
				{
					twin.Expanded = node.Expanded;
				}
			}
			finally
			{
				_mirroring = false;
			}
		}

		internal void MirrorScroll(FCTreeListView tree)
		{
			if (_mirroring)
			{
				return;
			}
			_mirroring = true;
			try
			{
				OtherTree(tree).VScrollValue = tree.VScrollValue;
			}
			finally
			{
				_mirroring = false;
			}
		}

		/// <summary>
		/// A plain click in one tree drops the other tree's selection; with Ctrl held both keep
		/// theirs, so rows of the two sides can be compared.
		/// </summary>
		internal void OnSelectionChanged(FCTreeListView tree)
		{
			if (_mirroring || !tree.Focused || (System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control) != 0)
			{
				return;
			}
			_control.SwitchActiveFolder(tree == _control.SourceTree);
			OtherTree(tree).NodesSelection.Clear();
		}

		#endregion

		#region Expand and collapse

		public void CollapseRecursive()
		{
			_mirroring = true;
			try
			{
				foreach (FCTreeListView tree in Trees)
				{
					tree.CollapseAll();
				}
			}
			finally
			{
				_mirroring = false;
			}
		}

		internal void ExpandAll()
		{
			_mirroring = true;
			try
			{
				foreach (FCTreeListView tree in Trees)
				{
					tree.ExpandAll();
				}
			}
			finally
			{
				_mirroring = false;
			}
		}

		/// <summary>
		/// Opens the folders above a node so its row can be seen; false when the node has no row.
		/// The root always counts as shown.
		/// </summary>
		public bool ExpandNode(bool isSource, CompareNode node, bool select)
		{
			if (node == null)
			{
				return false;
			}
			if (node.ParentNode == null)
			{
				return true;
			}
			FolderComparerResult result = FindResult(_control.CompareResult, node, isSource);
			if (result == null)
			{
				return false;
			}
			FCTreeListView tree = isSource ? _control.SourceTree : _control.TargetTree;
			Node row = tree.FindNodeByResultInDepth(result);
			if (row == null)
			{
				return false;
			}
			tree.EnsureVisible(row);
			if (select)
			{
				SelectNode(result);
			}
			return true;
		}

		private static FolderComparerResult FindResult(FolderComparerResult root, CompareNode node, bool isSource)
		{
			if (root == null)
			{
				return null;
			}
			if (ReferenceEquals(root.GetNode(isSource), node))
			{
				return root;
			}
			foreach (FolderComparerResult child in root)
			{
				FolderComparerResult found = FindResult(child, node, isSource);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		#endregion

		#region Selection

		/// <summary>
		/// Selects and shows the row of a result in the active tree, and only that row.
		/// </summary>
		public void SelectNode(FolderComparerResult result)
		{
			FCTreeListView tree = _control.ActiveTreeView;
			Node node = tree.FindNodeByResultInDepth(result);
			if (node == null)
			{
				return;
			}
			ClearSelectItems();
			tree.EnsureVisible(node);
			Node twin = FindTwin(node, OtherTree(tree));
			if (twin != null)
			{
				OtherTree(tree).EnsureVisible(twin);
			}
			tree.NodesSelection.Add(node);
			tree.FocusedNode = node;
			tree.Focus();
		}

		public void ClearSelectItems()
		{
			foreach (FCTreeListView tree in Trees)
			{
				tree.NodesSelection.Clear();
			}
		}

		/// <summary>
		/// Selects every row of the active tree.
		/// </summary>
		public void SelectAll()
		{
			SelectAllExact(item => true);
		}

		/// <summary>
		/// Selects the rows of the active tree that match, opening the folders above them.
		/// </summary>
		internal void SelectAllExact(Predicate<ComparisonResultView> match)
		{
			FCTreeListView tree = _control.ActiveTreeView;
			OtherTree(tree).NodesSelection.Clear();
			tree.NodesSelection.Clear();
			tree.BeginUpdate();
			try
			{
				foreach (Node node in AllNodes(tree.Nodes))
				{
					if (match(node.Tag as ComparisonResultView))
					{
						tree.NodesSelection.Add(node);
						for (Node parent = node.Parent; parent != null; parent = parent.Parent)
						{
							parent.Expanded = true;
						}
					}
				}
			}
			finally
			{
				tree.EndUpdate();
			}
		}

		/// <summary>
		/// Selects the shown rows of the active tree that are not selected, and unselects the rest.
		/// </summary>
		public void ConverSelection()
		{
			FCTreeListView tree = _control.ActiveTreeView;
			List<Node> toSelect = new List<Node>();
			CollectShown(tree.Nodes, toSelect, tree);
			tree.NodesSelection.Clear();
			foreach (Node node in toSelect)
			{
				tree.NodesSelection.Add(node);
			}
		}

		private static void CollectShown(NodeCollection collection, List<Node> unselected, FCTreeListView tree)
		{
			foreach (Node node in collection)
			{
				if (!tree.NodesSelection.Contains(node))
				{
					unselected.Add(node);
				}
				if (node.Expanded)
				{
					CollectShown(node.Nodes, unselected, tree);
				}
			}
		}

		private static IEnumerable<Node> AllNodes(NodeCollection collection)
		{
			foreach (Node node in collection)
			{
				yield return node;
				foreach (Node child in AllNodes(node.Nodes))
				{
					yield return child;
				}
			}
		}

		#endregion

		#region Editing

		/// <summary>
		/// Starts the inline rename of a row on one side; the file or folder is renamed when the
		/// edit is applied.
		/// </summary>
		public void InitRename(FolderComparerResult result, bool isSource)
		{
			(isSource ? _control.SourceTree : _control.TargetTree).EditNode(result, isSource, _control.Controller.Rename);
		}

		/// <summary>
		/// Reads the given items from disk again and shows their new state.
		/// </summary>
		public void RefreshFiles(List<FolderComparerResult> results)
		{
			foreach (FolderComparerResult result in results)
			{
				_control.Controller.RefreshResult(result);
				foreach (FCTreeListView tree in Trees)
				{
					UpdateRows(tree, result, tree == _control.SourceTree);
					tree.Invalidate();
				}
			}
		}

		private static void UpdateRows(FCTreeListView tree, FolderComparerResult result, bool isSource)
		{
			tree.UpdateNode(result, isSource);
			foreach (FolderComparerResult child in result)
			{
				UpdateRows(tree, child, isSource);
			}
		}

		/// <summary>
		/// Copies the items from the side their view shows to the other side. With
		/// selectedItems the items are copied as they are; otherwise (merge all) only what
		/// differs is copied.
		/// </summary>
		internal bool Merge(List<ComparisonResultView> items, bool selectedItems)
		{
			return _control.Controller.Merge(items, selectedItems);
		}

		#endregion
	}
}
