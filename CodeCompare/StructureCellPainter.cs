/*
 * Colours structure tree cells. The foreground always comes from the navigation palette, based on
 * the node's NavigateItem tag and whether it is selected. The background is transparent for
 * unselected rows and comes from the palette for selected ones.
 */
using System.Drawing;
using System.Windows.Forms;
using Devart.FileCompare;
using Devart.Shell.Compare;
using Devart.Shell.Compare.TreeViewEx;

sealed class StructureCellPainter : CellPainter
{
	public StructureCellPainter(SNTreeListView owner)
		: base( owner )
	{}

	public override void UpdateColors( Node node, TreeListColumn column, bool selectedRow, ref TextFormatting textFormatting )
	{
		bool isSelected = m_owner.IsSelectedNode( node );
		// A tag that isn't a NavigateItem gives null, which is passed on to the palette.
		NavigateItem item = node.Tag as NavigateItem;
		textFormatting.ForeColor = StructureNavigationPalette.Instance.GetForegroundColor( item, isSelected );
		if (selectedRow == false)
			textFormatting.BackColor = Color.Transparent;
        else
			textFormatting.BackColor = StructureNavigationPalette.Instance.GetBackgroundColor( item, isSelected );
	}
}
