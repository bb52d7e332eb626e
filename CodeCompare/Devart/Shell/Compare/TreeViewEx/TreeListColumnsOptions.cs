namespace Devart.Shell.Compare.TreeViewEx
{
	public class TreeListColumnsOptions
	{
		public TreeListColumnsOptions()
		{
			DrawColumnHeaders = true;
			IsAllowResize = true;
			LeftMargin = 2;
		}

		public bool DrawColumnHeaders { get; set; }

		public bool IsAllowResize { get; set; }

		public bool IsDrawHotColumn { get; set; }

		/// <summary>
		/// Space between a cell's left edge and its content.
		/// </summary>
		public int LeftMargin { get; set; }
	}
}
