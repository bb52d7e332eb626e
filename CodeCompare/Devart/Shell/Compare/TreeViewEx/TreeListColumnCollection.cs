/*
 * Holds a view's columns in the order they were added; that position is the slot Node uses to look
 * up field values and the index of saved column widths, while VisibleIndex sets the display order.
 * Add binds a column to the view and gives it the next VisibleIndex; GetVisibleColumns drops
 * negative indexes and sorts the rest.
 */
using System.Collections;
using System.Collections.Generic;

namespace Devart.Shell.Compare.TreeViewEx
{
	public class TreeListColumnCollection : IEnumerable<TreeListColumn>
	{
		private readonly TreeListView owner;
		private readonly List<TreeListColumn> columns = new List<TreeListColumn>();

		internal TreeListColumnCollection(TreeListView owner)
		{
			this.owner = owner;
		}

		public int Count
		{
			get { return columns.Count; }
		}

		public TreeListColumn this[int index]
		{
			get { return columns[index]; }
		}

		/// <summary>
		/// The column that draws the tree; the first column when none is marked.
		/// </summary>
		public TreeListColumn BaseColumn
		{
			get
			{
				foreach (TreeListColumn column in columns)
				{
					if (column.IsTreeColumn)
					{
						return column;
					}
				}
				return columns.Count > 0 ? columns[0] : null;
			}
		}

		/// <summary>
		/// A new column is shown after the others.
		/// </summary>
		public void Add(TreeListColumn column)
		{
			column.Owner = owner;
			// The Owner set just above makes this setter invalidate the layout; for example, the
			// third column added gets VisibleIndex 2.
			column.VisibleIndex = columns.Count;
			columns.Add(column);
			owner.InvalidateLayout();
		}

		public void AddRange(TreeListColumn[] items)
		{
			foreach (TreeListColumn column in items)
			{
				Add(column);
			}
		}

		/// <summary>
		/// Names are compared ordinally and the first match wins; -1 when absent.
		/// </summary>
		public int IndexOf(string fieldname)
		{
			for (int i = 0; i < columns.Count; i++)
			{
				if (columns[i].Fieldname == fieldname)
				{
					return i;
				}
			}
			return -1;
		}

		internal List<TreeListColumn> GetVisibleColumns()
		{
			List<TreeListColumn> visible = columns.FindAll(column => column.VisibleIndex >= 0);
			visible.Sort((x, y) => x.VisibleIndex.CompareTo(y.VisibleIndex));
			return visible;
		}

		public IEnumerator<TreeListColumn> GetEnumerator()
		{
			return columns.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
