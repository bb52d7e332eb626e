using System.Drawing;
using System.Windows.Forms;

namespace Devart.Shell.Compare.TreeViewEx
{
	/// <summary>
	/// One column of a tree-list. Fieldname is the key of the node value it shows; the tree
	/// column draws the indent, expand box and image before its text. A negative VisibleIndex
	/// hides the column.
	/// </summary>
	public class TreeListColumn
	{
		private int width = 100;
		private int visibleIndex;
		private bool autoSize;

		public TreeListColumn(string fieldname, string caption)
			: this(fieldname, caption, false)
		{
		}

		public TreeListColumn(string fieldname, string caption, bool isTreeColumn)
		{
			Fieldname = fieldname;
			Caption = caption;
			IsTreeColumn = isTreeColumn;
			CellFormat = new TextFormatting();
			HeaderFormat = new TextFormatting();
		}

		public string Fieldname { get; private set; }

		public string Caption { get; set; }

		public bool IsTreeColumn { get; private set; }

		public TextFormatting CellFormat { get; private set; }

		public TextFormatting HeaderFormat { get; private set; }

		/// <summary>
		/// An auto-sized column takes the width the other visible columns leave, but no less than
		/// AutoSizeMinSize.
		/// </summary>
		public bool AutoSize
		{
			get { return autoSize; }
			set { autoSize = value; OnChanged(); }
		}

		public int AutoSizeMinSize { get; set; }

		public int Width
		{
			get { return width; }
			set { width = value; OnChanged(); }
		}

		public int VisibleIndex
		{
			get { return visibleIndex; }
			set { visibleIndex = value; OnChanged(); }
		}

		public Font Font
		{
			get { return Owner != null ? Owner.Font : Control.DefaultFont; }
		}

		/// <summary>
		/// Bounds from the last layout, in client coordinates (header row included).
		/// </summary>
		public Rectangle CalculatedRect { get; internal set; }

		internal TreeListView Owner { get; set; }

		private void OnChanged()
		{
			if (Owner != null)
			{
				Owner.InvalidateLayout();
			}
		}
	}
}
