/*
 * Tree list view options; grid lines start out shown.
 */
namespace Devart.Shell.Compare.TreeViewEx
{
	public class TreeListViewOptions
	{
		public TreeListViewOptions()
		{
			ShowGridLines = true;
		}

		public bool ShowGridLines { get; set; }
	}
}
