using System.Drawing;

namespace Devart.Shell.Compare.TreeViewEx
{
	/// <summary>
	/// Pens shared by every tree-list: the grid line under each row and the line under the
	/// column headers.
	/// </summary>
	public static class TreeListPainter
	{
		private static Pen gridLinePen = SystemPens.ControlLight;
		private static Pen headerLinePen = SystemPens.ControlDark;

		public static Pen GridLinePen
		{
			get { return gridLinePen; }
			set { gridLinePen = value ?? SystemPens.ControlLight; }
		}

		public static Pen HeaderLinePen
		{
			get { return headerLinePen; }
			set { headerLinePen = value ?? SystemPens.ControlDark; }
		}
	}
}
