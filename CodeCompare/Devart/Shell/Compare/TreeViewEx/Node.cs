namespace Devart.Shell.Compare.TreeViewEx
{
	/// <summary>
	/// A row of a tree-list: one value per column (looked up by the column's field name), an
	/// image index into the view's Images, a Tag and child nodes.
	/// </summary>
	public class Node
	{
		private readonly object[] values;
		private NodeCollection nodes;
		private bool expanded;

		public Node()
			: this(new object[1])
		{
		}

		public Node(object[] values)
		{
			this.values = values;
			ImageId = -1;
		}

		public Node(string text)
			: this(new object[] { text })
		{
		}

		public object Tag { get; set; }

		public int ImageId { get; set; }

		public NodeCollection Nodes
		{
			get
			{
				if (nodes == null)
				{
					nodes = new NodeCollection(null, this);
				}
				return nodes;
			}
		}

		/// <summary>
		/// The collection that holds this node; null while it is in none.
		/// </summary>
		public NodeCollection Owner { get; internal set; }

		public Node Parent
		{
			get { return Owner != null ? Owner.OwnerNode : null; }
		}

		public Node PrevSibling
		{
			get
			{
				if (Owner == null)
				{
					return null;
				}
				int index = Owner.IndexOf(this);
				return index > 0 ? Owner[index - 1] : null;
			}
		}

		public bool HasChildren
		{
			get { return nodes != null && nodes.Count > 0; }
		}

		public int Level
		{
			get { return Parent == null ? 0 : Parent.Level + 1; }
		}

		public TreeListView TreeView
		{
			get { return Owner != null ? Owner.TreeView : null; }
		}

		public bool Expanded
		{
			get { return expanded; }
			set
			{
				if (expanded == value)
				{
					return;
				}
				expanded = value;
				OnExpandChanged();
				TreeListView view = TreeView;
				if (view != null)
				{
					view.OnNodeExpandChanged(this);
				}
			}
		}

		public object this[string fieldname]
		{
			get
			{
				int index = GetFieldIndex(fieldname);
				return index >= 0 && index < values.Length ? values[index] : null;
			}
			set
			{
				int index = GetFieldIndex(fieldname);
				if (index >= 0 && index < values.Length)
				{
					values[index] = value;
					TreeListView view = TreeView;
					if (view != null)
					{
						view.Invalidate();
					}
				}
			}
		}

		public void RemoveFromParent()
		{
			if (Owner != null)
			{
				Owner.Remove(this);
			}
		}

		public void ExpandAll()
		{
			Expanded = true;
			if (nodes != null)
			{
				foreach (Node child in nodes)
				{
					child.ExpandAll();
				}
			}
		}

		public void CollapseAll()
		{
			if (nodes != null)
			{
				foreach (Node child in nodes)
				{
					child.CollapseAll();
				}
			}
			Expanded = false;
		}

		/// <summary>
		/// Slot of a field's value: by default the position of the column with that field name.
		/// </summary>
		protected virtual int GetFieldIndex(string name)
		{
			TreeListView view = TreeView;
			return view != null ? view.Columns.IndexOf(name) : (values.Length == 1 ? 0 : -1);
		}

		protected virtual void OnExpandChanged()
		{
		}
	}
}
