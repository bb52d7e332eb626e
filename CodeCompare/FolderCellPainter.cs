/*
 * Picks foreground and background colors for folder-compare tree cells from each node's comparison
 * result, and shows expand buttons and focus only where that result allows. Colors come from the
 * shared palette instance. The owning control's options decide whether expanded modified folders
 * keep their highlight.
 */
using System.Drawing;
using Devart.FolderCompare;
using Devart.FolderCompare.Configuration;
using Devart.Shell.Compare.TreeViewEx;

internal sealed class FolderCellPainter : CellPainter
{
	private readonly FolderCompareControl _control;

	public FolderCellPainter(FCTreeListView owner, FolderCompareControl control)
		: base(owner)
	{
		_control = control;
	}

	public override void UpdateColors(Node node, TreeListColumn column, bool backgroundFlag, ref TextFormatting formatting)
	{
		// Nodes without a result keep Unknown and Normal, so they get the palette's default
		// colors.
		ComparisonState state = ComparisonState.Unknown;
		FolderComparePalette.DateTimeState dateTimeState = FolderComparePalette.DateTimeState.Normal;
		ComparisonResultView nodeInfo = node != null ? node.Tag as ComparisonResultView : null;
		if (nodeInfo != null && nodeInfo.GetResult() != null)
		{
			bool isFolder = nodeInfo.GetResult().IsFolder;
			state = nodeInfo.GetResult().State;
			// With this option on, an expanded modified folder is drawn as identical, so only a
			// collapsed folder carries the modified highlight.
			if (isFolder && state == ComparisonState.Modified && node.Expanded && _control.Options.HighlightModifiedWhenCollapsed)
			{
				state = ComparisonState.Identical;
			}
			// In the date column, a file present on both sides is marked Changed only when the
			// left date is later than the right; equal or earlier dates stay Normal.
			if (!isFolder && column != null && column.Fieldname == ApplicationSettingsPanelLayout.ModDateColumn)
			{
				if (nodeInfo.GetLeftNode() != null && nodeInfo.GetRightNode() != null)
				{
					if (nodeInfo.GetResult().State == ComparisonState.Modified || nodeInfo.GetResult().State == ComparisonState.Identical)
					{
						if (nodeInfo.GetLeftNode().ModifiedDate > nodeInfo.GetRightNode().ModifiedDate)
							dateTimeState = FolderComparePalette.DateTimeState.Changed;
					}
				}
			}
		}

		formatting.ForeColor = FolderComparePalette.Instance.GetForegroundColor(state, dateTimeState, false);

		// With backgroundFlag set, the background follows the state. Otherwise only the selected
		// node's name cell gets selection colors, with the date state reset to Normal, and every
		// other cell is transparent.
		if (backgroundFlag)
		{
			formatting.BackColor = FolderComparePalette.Instance.GetBackgroundColor(state, false);
		}
		else if (column.Fieldname == ApplicationSettingsPanelLayout.NameColumn && m_owner.IsSelectedNode(node))
		{
			formatting.BackColor = FolderComparePalette.Instance.GetBackgroundColor(state, true);
			formatting.ForeColor = FolderComparePalette.Instance.GetForegroundColor(state, FolderComparePalette.DateTimeState.Normal, true);

		}
		else
		{
			formatting.BackColor = Color.Transparent;
		}
	}

	public override bool IsExpandButtonVisible(Node node)
	{
		ComparisonResultView nodeInfo = node != null ? node.Tag as ComparisonResultView : null;
		if (nodeInfo != null && nodeInfo.GetResult() != null)
		{
			// Which state hides the button flips with swapping: OnlyInTarget when swapped,
			// OnlyInSource otherwise. Nodes without a result never show one.
			if (nodeInfo.IsSwapped())
				return nodeInfo.GetResult().State != ComparisonState.OnlyInTarget;
			return nodeInfo.GetResult().State != ComparisonState.OnlyInSource;
		}

		return false;
	}

	protected override bool IsFocusVisible(TreeListColumn column)
	{
		return column.Fieldname == ApplicationSettingsPanelLayout.NameColumn &&
			((FCTreeListView) m_owner).IsFocusVisible();
	}
}
