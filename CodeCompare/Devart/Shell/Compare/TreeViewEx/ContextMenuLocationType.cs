namespace Devart.Shell.Compare.TreeViewEx
{
	/// <summary>
	/// Where a tree-list's context menu was asked for.
	/// </summary>
	public enum ContextMenuLocationType
	{
		EmptySpaceClick,
		ColumnHeaderClick,
		ItemSimpleClick,
		ItemMultiForlderSelectorClick
	}
}
