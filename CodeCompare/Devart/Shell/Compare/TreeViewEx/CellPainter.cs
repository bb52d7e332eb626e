using System.Drawing;

namespace Devart.Shell.Compare.TreeViewEx
{
	/// <summary>
	/// Decides the colours of rows and cells of a tree-list. UpdateColors is called once per row
	/// with backgroundFlag set (the row fill, column null) and once per cell without it.
	/// </summary>
	public class CellPainter
	{
		protected readonly TreeListView m_owner;

		public CellPainter(TreeListView owner)
		{
			m_owner = owner;
		}

		public virtual void UpdateColors(Node node, TreeListColumn column, bool backgroundFlag, ref TextFormatting formatting)
		{
			if (backgroundFlag && m_owner.IsSelectedNode(node))
			{
				formatting.BackColor = m_owner.Focused ? SystemColors.Highlight : SystemColors.ControlLight;
			}
			if (!backgroundFlag && m_owner.IsSelectedNode(node) && m_owner.Focused)
			{
				formatting.ForeColor = SystemColors.HighlightText;
			}
		}

		public virtual bool IsExpandButtonVisible(Node node)
		{
			return node != null && node.HasChildren;
		}

		protected virtual bool IsFocusVisible(TreeListColumn column)
		{
			return column != null && column.IsTreeColumn && m_owner.Focused;
		}

		internal bool IsFocusVisibleIn(TreeListColumn column)
		{
			return IsFocusVisible(column);
		}
	}
}
