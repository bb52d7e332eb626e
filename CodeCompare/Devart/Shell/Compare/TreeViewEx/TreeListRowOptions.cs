namespace Devart.Shell.Compare.TreeViewEx
{
	public class TreeListRowOptions
	{
		public TreeListRowOptions()
		{
			ItemHeight = 18;
		}

		/// <summary>
		/// Row header cell drawn left of the columns.
		/// </summary>
		public bool ShowHeader { get; set; }

		public int ItemHeight { get; set; }
	}
}
