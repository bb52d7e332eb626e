/*
 * Draws and drives a tree with columns as one owner-drawn control. Changes to nodes, columns and
 * scroll state mark the layout stale, and EnsureLayout rebuilds it on demand before painting, hit
 * tests, scrolling and key handling: it flattens the expanded tree into visibleNodes, places the
 * columns and shows or hides the scroll bars. The vertical scroll value counts rows within
 * visibleNodes, while the horizontal one is in pixels. Nested BeginUpdate and EndUpdate calls hold
 * back the repaint that InvalidateLayout would ask for until the outermost EndUpdate. Saving and
 * restoring state map nodes to path strings, so focus, selection and expansion survive a rebuild
 * of the nodes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace Devart.Shell.Compare.TreeViewEx
{
	/// <summary>
	/// Owner-drawn tree with columns: rows of fixed height, optional column headers, an expand box,
	/// image and text in the tree column, multi-selection, keyboard and mouse navigation and a
	/// context-menu hook.
	/// </summary>
	public class TreeListView : Control
	{
		/// <summary>
		/// Indent per tree level in pixels: a node at Level 2 starts 32 px further right.
		/// </summary>
		private const int IndentWidth = 16;
		/// <summary>
		/// Side of the square expand box, centred vertically in its row.
		/// </summary>
		private const int ExpandBoxSize = 9;

		private readonly NodeCollection nodes;
		private readonly NodeSelection selection;
		private readonly TreeListColumnCollection columns;
		private readonly VScrollBar vScroll;
		private readonly HScrollBar hScroll;
		/// <summary>
		/// The roots, plus every node whose ancestors are all expanded, in display order; rebuilt
		/// by EnsureLayout and used as the row index for scrolling, hit tests and keys.
		/// </summary>
		private readonly List<Node> visibleNodes = new List<Node>();
		/// <summary>
		/// False after any change; EnsureLayout does its work only while this is false.
		/// </summary>
		private bool layoutValid;
		/// <summary>
		/// Depth of open BeginUpdate calls.
		/// </summary>
		private int updateCount;
		private Node focusedNode;
		/// <summary>
		/// Tree column width at the last layout; -1 makes the first layout report a change.
		/// </summary>
		private int lastBaseWidth = -1;

		public TreeListView()
		{
			// Double-buffered user painting; ResizeRedraw repaints on resize, and Selectable lets
			// the control take focus for keys.
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint
				| ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			BackColor = SystemColors.Window;
			ForeColor = SystemColors.WindowText;

			// The roots collection gets this view and no owner node; child collections find the
			// view through it.
			nodes = new NodeCollection(this, null);
			selection = new NodeSelection(this);
			columns = new TreeListColumnCollection(this);
			ColumnsOptions = new TreeListColumnsOptions();
			RowOptions = new TreeListRowOptions();
			ViewOptions = new TreeListViewOptions();
			CellPainter = new CellPainter(this);

			vScroll = new VScrollBar { Dock = DockStyle.Right, Visible = false };
			hScroll = new HScrollBar { Dock = DockStyle.Bottom, Visible = false };
			// Vertical scrolling repaints and is reported through VScrollChanged; horizontal
			// scrolling only repaints.
			vScroll.ValueChanged += (s, e) => { Invalidate(); OnVScrollChanged(); };
			hScroll.ValueChanged += (s, e) => Invalidate();
			Controls.Add(vScroll);
			Controls.Add(hScroll);
		}

		#region Events

		public event EventHandler ColumnsSizesChanged;

		public event EventHandler SelectionChanged;

		public event EventHandler VScrollChanged;

		public event Action<Node> NodeExpandChanged;

		#endregion

		#region Properties

		public NodeCollection Nodes
		{
			get { return nodes; }
		}

		public NodeSelection NodesSelection
		{
			get { return selection; }
		}

		public TreeListColumnCollection Columns
		{
			get { return columns; }
		}

		public TreeListColumnsOptions ColumnsOptions { get; private set; }

		public TreeListRowOptions RowOptions { get; private set; }

		public TreeListViewOptions ViewOptions { get; private set; }

		public CellPainter CellPainter { get; set; }

		public bool MultiSelect { get; set; }

		public ImageList Images { get; set; }

		public HScrollBar HScroll
		{
			get { return hScroll; }
		}

		/// <summary>
		/// Index of the first shown row.
		/// </summary>
		public int VScrollValue
		{
			// A hidden bar means all rows fit, so the top row is 0 whatever Value holds.
			get { return vScroll.Visible ? vScroll.Value : 0; }
			set
			{
				// The layout is brought up to date first so the visibility and limit used below
				// are current; the value is clamped to 0..MaxTopRow, for example 0..30 for 50 rows
				// with 20 shown.
				EnsureLayout();
				if (vScroll.Visible)
				{
					vScroll.Value = Math.Max(0, Math.Min(value, MaxTopRow()));
				}
			}
		}

		public Node FocusedNode
		{
			get { return focusedNode; }
			set
			{
				// A non-null node is scrolled into view and its ancestors are expanded through
				// EnsureVisible; null only clears the focus.
				focusedNode = value;
				if (value != null)
				{
					EnsureVisible(value);
				}
				Invalidate();
			}
		}

		private int HeaderHeight
		{
			// The header is two pixels taller than a row, so ItemHeight 18 gives 20; 0 when
			// headers are off.
			get { return ColumnsOptions.DrawColumnHeaders ? RowOptions.ItemHeight + 2 : 0; }
		}

		private int RowsArea
		{
			// Pixels left for rows between the header and a shown horizontal bar.
			get { return ClientSize.Height - HeaderHeight - (hScroll.Visible ? hScroll.Height : 0); }
		}

		private int VisibleRowCount
		{
			// Whole rows that fit, at least 1; ItemHeight is floored at 1 so the division can't be
			// by zero. Example: 200 px of client, a 20 px header and 18 px rows give 180 / 18 =
			// 10.
			get { return Math.Max(1, RowsArea / Math.Max(1, RowOptions.ItemHeight)); }
		}

		#endregion

		#region Updates

		public void BeginUpdate()
		{
			updateCount++;
		}

		public void EndUpdate()
		{
			// Extra EndUpdate calls keep the counter at 0 instead of going negative, and each call
			// that leaves it at 0 invalidates the layout.
			if (updateCount > 0)
			{
				updateCount--;
			}
			if (updateCount == 0)
			{
				InvalidateLayout();
			}
		}

		internal void InvalidateLayout()
		{
			// The layout is marked stale in every case; only the repaint waits while an update is
			// open.
			layoutValid = false;
			if (updateCount == 0)
			{
				Invalidate();
			}
		}

		internal void OnNodeExpandChanged(Node node)
		{
			InvalidateLayout();
			if (NodeExpandChanged != null)
			{
				NodeExpandChanged(node);
			}
		}

		internal void OnNodeRemoved(Node node)
		{
			// Removing a node takes its subtree with it, so focus is dropped when the focused node
			// is that node or lies below it.
			if (focusedNode != null && IsSelfOrDescendant(node, focusedNode))
			{
				focusedNode = null;
			}
			// Matches are gathered first because Remove changes the selection list while it is
			// being enumerated.
			List<Node> removed = new List<Node>();
			foreach (Node selected in selection)
			{
				if (IsSelfOrDescendant(node, selected))
				{
					removed.Add(selected);
				}
			}
			foreach (Node selected in removed)
			{
				selection.Remove(selected);
			}
		}

		internal void OnSelectionChanged()
		{
			Invalidate();
			if (SelectionChanged != null)
			{
				SelectionChanged(this, EventArgs.Empty);
			}
		}

		private void OnVScrollChanged()
		{
			if (VScrollChanged != null)
			{
				VScrollChanged(this, EventArgs.Empty);
			}
		}

		private static bool IsSelfOrDescendant(Node ancestor, Node node)
		{
			// Walks up from node through Parent; true when ancestor is met, node itself included.
			for (Node current = node; current != null; current = current.Parent)
			{
				if (current == ancestor)
				{
					return true;
				}
			}
			return false;
		}

		#endregion

		#region Layout

		private void EnsureLayout()
		{
			if (layoutValid)
			{
				return;
			}
			// Set before the rebuild, so a handler reached through the scroll-bar changes below
			// doesn't start the layout again.
			layoutValid = true;

			visibleNodes.Clear();
			AddVisible(nodes);

			List<TreeListColumn> visibleColumns = columns.GetVisibleColumns();
			int fixedWidth = 0;
			foreach (TreeListColumn column in visibleColumns)
			{
				if (!column.AutoSize)
				{
					fixedWidth += column.Width;
				}
			}
			// Width beside the vertical bar, using its visibility from the previous layout,
			// because that visibility is decided further down.
			int available = ClientSize.Width - (vScroll.Visible ? vScroll.Width : 0);
			int x = 0;
			int totalWidth = 0;
			foreach (TreeListColumn column in visibleColumns)
			{
				// Example: 500 px available and fixed columns of 100 and 150 give an auto-size
				// column with minimum 80 a width of max(80, 250) = 250; with 300 px available it
				// gets 80, the total exceeds the width and the horizontal bar appears. Each
				// auto-size column gets the same full remainder.
				int width = column.AutoSize ? Math.Max(column.AutoSizeMinSize, available - fixedWidth) : column.Width;
				// Spans the full client height, header included, in unscrolled coordinates;
				// painting subtracts hScroll.Value.
				column.CalculatedRect = new Rectangle(x, 0, width, ClientSize.Height);
				x += width;
				totalWidth += width;
			}

			// Example: 30 rows of 18 px make 540 px, which against a 400 px rows area shows the
			// bar.
			bool needV = visibleNodes.Count * RowOptions.ItemHeight > RowsArea;
			vScroll.Visible = needV;
			if (needV)
			{
				vScroll.Minimum = 0;
				vScroll.LargeChange = VisibleRowCount;
				vScroll.SmallChange = 1;
				// With Maximum as the last row index and LargeChange as the page, the bar reaches
				// Maximum - LargeChange + 1, which equals MaxTopRow: 50 rows with 10 shown give 49
				// - 10 + 1 = 40.
				vScroll.Maximum = Math.Max(0, visibleNodes.Count - 1);
				// Clamps after the row count shrinks, for example when a node collapses, so no
				// empty space is left below the last row.
				if (vScroll.Value > MaxTopRow())
				{
					vScroll.Value = MaxTopRow();
				}
			}
			bool needH = totalWidth > available;
			hScroll.Visible = needH;
			if (needH)
			{
				// Values here are pixels: Maximum is the total column width and LargeChange the
				// visible width.
				hScroll.Maximum = totalWidth;
				hScroll.LargeChange = Math.Max(1, available);
			}
			else
			{
				// Reset so cells are not left shifted once everything fits.
				hScroll.Value = 0;
			}

			TreeListColumn baseColumn = columns.BaseColumn;
			int baseWidth = baseColumn != null ? baseColumn.CalculatedRect.Width : 0;
			// Only a change in the tree column's width raises ColumnsSizesChanged; other columns
			// don't.
			if (baseWidth != lastBaseWidth)
			{
				lastBaseWidth = baseWidth;
				if (ColumnsSizesChanged != null)
				{
					ColumnsSizesChanged(this, EventArgs.Empty);
				}
			}
		}

		private int MaxTopRow()
		{
			// Last top row that still fills a page; 0 when all rows fit.
			return Math.Max(0, visibleNodes.Count - VisibleRowCount);
		}

		private void AddVisible(NodeCollection collection)
		{
			foreach (Node node in collection)
			{
				// Pre-order: a node comes before its children, and a collapsed node hides all of
				// its descendants.
				visibleNodes.Add(node);
				if (node.Expanded && node.HasChildren)
				{
					AddVisible(node.Nodes);
				}
			}
		}

		internal int GetVisibleIndex(Node node)
		{
			EnsureLayout();
			// -1 when the node is collapsed away or not in this view.
			return visibleNodes.IndexOf(node);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// A new client size changes the rows area, the scroll bars and the auto-size widths.
			InvalidateLayout();
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			InvalidateLayout();
		}

		#endregion

		#region Geometry

		/// <summary>
		/// Bounds of the row shown at the given position counted from the first shown row.
		/// </summary>
		public Rectangle CalcRowRecangle(int index)
		{
			// The index counts from the top shown row, so callers subtract VScrollValue; with a 20
			// px header and 18 px rows, row 3 starts at y = 74.
			int width = ClientSize.Width - (vScroll.Visible ? vScroll.Width : 0);
			return new Rectangle(0, HeaderHeight + index * RowOptions.ItemHeight, width, RowOptions.ItemHeight);
		}

		public int GetIndentSize(Node node)
		{
			// Root nodes, at Level 0, get no indent.
			return node.Level * IndentWidth;
		}

		public Image GetNodeBitmap(Node node)
		{
			// A negative ImageId, the node default -1, or one past the list's end gives no image.
			if (Images != null && node.ImageId >= 0 && node.ImageId < Images.Images.Count)
			{
				return Images.Images[node.ImageId];
			}
			return null;
		}

		public Node CalcHitNode(Point point)
		{
			EnsureLayout();
			// The header and the horizontal bar hit no row. Example: y = 65, header 20, rows of 18
			// and top row 5 give 45 / 18 + 5 = 7.
			if (point.Y < HeaderHeight || point.Y >= HeaderHeight + RowsArea)
			{
				return null;
			}
			int index = (point.Y - HeaderHeight) / RowOptions.ItemHeight + VScrollValue;
			return index >= 0 && index < visibleNodes.Count ? visibleNodes[index] : null;
		}

		public bool IsInExpandPlus(Node node, Point point)
		{
			Rectangle box = GetExpandBoxRect(node);
			// The click target is 3 px larger on each side than the 9 px box drawn, so 15 px
			// square.
			box.Inflate(3, 3);
			return box.Contains(point);
		}

		private Rectangle GetExpandBoxRect(Node node)
		{
			EnsureLayout();
			TreeListColumn baseColumn = columns.BaseColumn;
			int index = visibleNodes.IndexOf(node);
			if (baseColumn == null || index < 0)
			{
				return Rectangle.Empty;
			}
			Rectangle row = CalcRowRecangle(index - VScrollValue);
			// Matches the box x used when painting: column left minus the horizontal scroll, plus
			// margin, indent and 3 px; at level 1 with margin 2 and no scroll, that is 2 + 16 + 3
			// = 21.
			int x = baseColumn.CalculatedRect.X - hScroll.Value + ColumnsOptions.LeftMargin + GetIndentSize(node) + 3;
			return new Rectangle(x, row.Y + (row.Height - ExpandBoxSize) / 2, ExpandBoxSize, ExpandBoxSize);
		}

		public void EnsureVisible(Node node)
		{
			// Expanding the ancestors puts the node into visibleNodes at all; any change there
			// invalidates the layout that is rebuilt just below.
			for (Node parent = node.Parent; parent != null; parent = parent.Parent)
			{
				parent.Expanded = true;
			}
			EnsureLayout();
			int index = visibleNodes.IndexOf(node);
			if (index < 0 || !vScroll.Visible)
			{
				return;
			}
			// Scrolls as little as possible: a node above the page goes to the top, one below it
			// to the bottom row. Example: 10 rows shown, top 5 and node 17 make the top 17 - 10 +
			// 1 = 8.
			if (index < VScrollValue)
			{
				VScrollValue = index;
			}
			else if (index >= VScrollValue + VisibleRowCount)
			{
				VScrollValue = index - VisibleRowCount + 1;
			}
		}

		#endregion

		#region State

		public bool IsSelectedNode(Node node)
		{
			return selection.Contains(node);
		}

		public bool IsFocusedNode(Node node)
		{
			return node != null && node == focusedNode;
		}

		public virtual bool IsFocusVisible(Node node)
		{
			// The focus mark shows only while the control has keyboard focus.
			return Focused && IsFocusedNode(node);
		}

		/// <summary>
		/// Path of a node used to find it again after a rebuild: the texts of the tree column
		/// from the root down.
		/// </summary>
		protected virtual string GetAbsoluteNodePath(Node node)
		{
			// Each level is prefixed with a backslash, so child b of root a gives \a\b; siblings
			// with equal texts get equal paths, and in CollectPaths the one visited last wins.
			StringBuilder path = new StringBuilder();
			TreeListColumn baseColumn = columns.BaseColumn;
			for (Node current = node; current != null; current = current.Parent)
			{
				path.Insert(0, baseColumn != null ? Convert.ToString(current[baseColumn.Fieldname]) : string.Empty);
				path.Insert(0, '\\');
			}
			return path.ToString();
		}

		public void SaveCurrentContextState(ref CurrentContext context)
		{
			SaveCurrentContextState(nodes, ref context);
		}

		public void SaveCurrentContextState(NodeCollection collection, ref CurrentContext context)
		{
			CurrentContext.SaveOptionsEnum options = context.Options;
			// Set whatever the options are; false for the roots collection, which has no owner
			// node.
			context.IsExpandedBaseNode = collection != null && collection.OwnerNode != null && collection.OwnerNode.Expanded;
			// Either expansion flag saves the same set of paths.
			if ((options & (CurrentContext.SaveOptionsEnum.ExpandedNodes | CurrentContext.SaveOptionsEnum.TemporaryExpandedNodes)) != 0)
			{
				HashSet<string> expanded = new HashSet<string>();
				if (collection != null)
				{
					// Only the given collection is walked, but the paths run from the root so they
					// match after a rebuild.
					CollectExpanded(collection, expanded);
				}
				context.ExpandedPaths = expanded;
			}
			// With no focused node, any FocusedPath already in the context is kept.
			if ((options & CurrentContext.SaveOptionsEnum.FocusedNode) != 0 && focusedNode != null)
			{
				context.FocusedPath = GetAbsoluteNodePath(focusedNode);
			}
			if ((options & CurrentContext.SaveOptionsEnum.Selection) != 0)
			{
				List<string> selected = new List<string>();
				foreach (Node node in selection)
				{
					selected.Add(GetAbsoluteNodePath(node));
				}
				context.SelectedPaths = selected;
			}
			if ((options & CurrentContext.SaveOptionsEnum.Columns) != 0)
			{
				// Widths are stored by collection position, hidden columns included.
				int[] widths = new int[columns.Count];
				for (int i = 0; i < widths.Length; i++)
				{
					widths[i] = columns[i].Width;
				}
				context.ColumnWidths = widths;
			}
		}

		public void RestoreContextState(CurrentContext context)
		{
			// One update wraps the whole restore, so expanding many nodes costs one layout at
			// EndUpdate.
			BeginUpdate();
			try
			{
				Dictionary<string, Node> byPath = new Dictionary<string, Node>();
				// The index is built once from the current tree; saved paths missing from it are
				// skipped.
				CollectPaths(nodes, byPath);
				if (context.ExpandedPaths != null)
				{
					foreach (string path in context.ExpandedPaths)
					{
						Node node;
						if (byPath.TryGetValue(path, out node))
						{
							// Only expands: nodes expanded now but not in the saved set stay
							// expanded.
							node.Expanded = true;
						}
					}
				}
				if (context.SelectedPaths != null)
				{
					// Cleared only when a selection was saved, so a context without one leaves the
					// current selection.
					selection.Clear();
					foreach (string path in context.SelectedPaths)
					{
						Node node;
						if (byPath.TryGetValue(path, out node))
						{
							selection.Add(node);
						}
					}
				}
				if (context.FocusedPath != null)
				{
					Node node;
					if (byPath.TryGetValue(context.FocusedPath, out node))
					{
						// The field is set, not the property, so restoring focus neither expands
						// nor scrolls.
						focusedNode = node;
					}
				}
				if (context.ColumnWidths != null)
				{
					// Stops at the shorter of the saved and current column counts.
					for (int i = 0; i < context.ColumnWidths.Length && i < columns.Count; i++)
					{
						columns[i].Width = context.ColumnWidths[i];
					}
				}
			}
			finally
			{
				EndUpdate();
			}
		}

		private void CollectExpanded(NodeCollection collection, HashSet<string> expanded)
		{
			foreach (Node node in collection)
			{
				if (node.Expanded)
				{
					// Expanded descendants of a collapsed node are saved as well, because the walk
					// follows HasChildren, not Expanded.
					expanded.Add(GetAbsoluteNodePath(node));
				}
				if (node.HasChildren)
				{
					CollectExpanded(node.Nodes, expanded);
				}
			}
		}

		private void CollectPaths(NodeCollection collection, Dictionary<string, Node> byPath)
		{
			foreach (Node node in collection)
			{
				byPath[GetAbsoluteNodePath(node)] = node;
				if (node.HasChildren)
				{
					CollectPaths(node.Nodes, byPath);
				}
			}
		}

		#endregion

		#region Painting

		protected override void OnPaint(PaintEventArgs e)
		{
			EnsureLayout();
			Graphics g = e.Graphics;
			g.Clear(BackColor);
			List<TreeListColumn> visibleColumns = columns.GetVisibleColumns();
			int offset = hScroll.Value;

			// One extra row paints a partly shown last row, and Min stops at the list's end: 25
			// rows, top row 20 and 10 shown give Min(5, 11) = 5.
			int rows = Math.Min(visibleNodes.Count - VScrollValue, VisibleRowCount + 1);
			for (int i = 0; i < rows; i++)
			{
				PaintRow(g, visibleNodes[VScrollValue + i], CalcRowRecangle(i), visibleColumns, offset);
			}

			if (ColumnsOptions.DrawColumnHeaders)
			{
				foreach (TreeListColumn column in visibleColumns)
				{
					// Headers use the same scrolled x as the cells, so they move with horizontal
					// scrolling.
					Rectangle rect = new Rectangle(column.CalculatedRect.X - offset, 0, column.CalculatedRect.Width, HeaderHeight);
					// Empty header colours fall back to the system control colours.
					Color back = column.HeaderFormat.BackColor.IsEmpty ? SystemColors.Control : column.HeaderFormat.BackColor;
					Color fore = column.HeaderFormat.ForeColor.IsEmpty ? SystemColors.ControlText : column.HeaderFormat.ForeColor;
					using (Brush brush = new SolidBrush(back))
					{
						g.FillRectangle(brush, rect);
					}
					DrawText(g, column.Caption, rect, fore, column.HeaderFormat.TextAlignment);
					g.DrawLine(TreeListPainter.HeaderLinePen, rect.Right - 1, rect.Top, rect.Right - 1, rect.Bottom - 1);
				}
				// A line across the full width under the header row.
				g.DrawLine(TreeListPainter.HeaderLinePen, 0, HeaderHeight - 1, ClientSize.Width, HeaderHeight - 1);
			}
			base.OnPaint(e);
		}

		private void PaintRow(Graphics g, Node node, Rectangle row, List<TreeListColumn> visibleColumns, int offset)
		{
			// The row background starts transparent, so without a painter's colour Fill draws
			// nothing and the cleared BackColor shows through.
			TextFormatting rowFormat = new TextFormatting();
			rowFormat.BackColor = Color.Transparent;
			if (CellPainter != null)
			{
				// Row pass with no column and the background flag set; a cell pass follows for
				// each column.
				CellPainter.UpdateColors(node, null, true, ref rowFormat);
			}
			Fill(g, rowFormat.BackColor, row);

			foreach (TreeListColumn column in visibleColumns)
			{
				Rectangle cell = new Rectangle(column.CalculatedRect.X - offset, row.Y, column.CalculatedRect.Width, row.Height);
				// A clone, so the painter's changes don't reach the column's own CellFormat.
				TextFormatting format = column.CellFormat.Clone();
				if (CellPainter != null)
				{
					CellPainter.UpdateColors(node, column, false, ref format);
				}
				Fill(g, format.BackColor, cell);
				// An empty or fully transparent foreground uses the control's ForeColor.
				Color fore = format.ForeColor.IsEmpty || format.ForeColor.A == 0 ? ForeColor : format.ForeColor;

				Rectangle textRect = cell;
				textRect.X += ColumnsOptions.LeftMargin;
				textRect.Width -= ColumnsOptions.LeftMargin;
				if (column == columns.BaseColumn)
				{
					int indent = GetIndentSize(node);
					if (node.HasChildren && (CellPainter == null || CellPainter.IsExpandButtonVisible(node)))
					{
						DrawExpandBox(g, new Rectangle(textRect.X + indent + 3, row.Y + (row.Height - ExpandBoxSize) / 2, ExpandBoxSize, ExpandBoxSize), node.Expanded);
					}
					// 20 px are reserved for the box whether it is drawn or not, so leaf and
					// parent texts line up on one level; at level 2 the text starts at margin + 32
					// + 20, then after an image plus 2 px.
					indent += 5 + 15;
					textRect.X += indent;
					textRect.Width -= indent;
					Image image = GetNodeBitmap(node);
					if (image != null)
					{
						g.DrawImage(image, textRect.X, row.Y + (row.Height - image.Height) / 2, image.Width, image.Height);
						textRect.X += image.Width + 2;
						textRect.Width -= image.Width + 2;
					}
				}
				DrawText(g, Convert.ToString(node[column.Fieldname]), textRect, fore, format.TextAlignment);

				// The focus rectangle goes on each cell the painter allows; the default painter
				// allows only the tree column.
				if (IsFocusVisible(node) && (CellPainter == null || CellPainter.IsFocusVisibleIn(column)))
				{
					ControlPaint.DrawFocusRectangle(g, new Rectangle(cell.X, cell.Y, cell.Width - 1, cell.Height - 1));
				}
			}
			if (ViewOptions.ShowGridLines)
			{
				// The grid line runs along the row's last pixel line.
				g.DrawLine(TreeListPainter.GridLinePen, row.Left, row.Bottom - 1, row.Right, row.Bottom - 1);
			}
		}

		private static void Fill(Graphics g, Color color, Rectangle rect)
		{
			// Empty or fully transparent colours skip the fill.
			if (!color.IsEmpty && color.A > 0)
			{
				using (Brush brush = new SolidBrush(color))
				{
					g.FillRectangle(brush, rect);
				}
			}
		}

		private static void DrawExpandBox(Graphics g, Rectangle box, bool expanded)
		{
			g.FillRectangle(SystemBrushes.Window, box);
			g.DrawRectangle(SystemPens.ControlDark, box);
			int middle = box.Y + box.Height / 2;
			// The minus stroke is drawn in every case; a collapsed node adds the vertical stroke,
			// making a plus.
			g.DrawLine(SystemPens.ControlText, box.X + 2, middle, box.Right - 2, middle);
			if (!expanded)
			{
				int center = box.X + box.Width / 2;
				g.DrawLine(SystemPens.ControlText, center, box.Y + 2, center, box.Bottom - 2);
			}
		}

		private void DrawText(Graphics g, string text, Rectangle rect, Color color, ContentAlignment alignment)
		{
			// Empty text, or a cell squeezed to no width, draws nothing.
			if (string.IsNullOrEmpty(text) || rect.Width <= 0)
			{
				return;
			}
			TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine;
			// Only the horizontal part of the ContentAlignment is used; text is centred vertically
			// whatever the alignment.
			if (alignment == ContentAlignment.MiddleRight || alignment == ContentAlignment.TopRight || alignment == ContentAlignment.BottomRight)
			{
				flags |= TextFormatFlags.Right;
			}
			else if (alignment == ContentAlignment.MiddleCenter || alignment == ContentAlignment.TopCenter || alignment == ContentAlignment.BottomCenter)
			{
				flags |= TextFormatFlags.HorizontalCenter;
			}
			TextRenderer.DrawText(g, text, Font, rect, color, flags);
		}

		#endregion

		#region Input

		protected override bool IsInputKey(Keys keyData)
		{
			// Navigation keys and Enter count as input, so OnKeyDown receives them instead of
			// dialog navigation.
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
				case Keys.PageUp:
				case Keys.PageDown:
				case Keys.Home:
				case Keys.End:
				case Keys.Return:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			// Focus changes the selection colour and the focus mark, so gaining or losing it
			// repaints.
			Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			Invalidate();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// A click takes keyboard focus first.
			Focus();
			Node node = CalcHitNode(e.Location);
			if (node == null)
			{
				// A left click on empty rows clears the selection; a click on the header does not.
				if (e.Button == MouseButtons.Left && e.Y >= HeaderHeight)
				{
					selection.Clear();
				}
				return;
			}
			// The expand box is tested before selection, so toggling leaves the selection as it
			// is.
			if (e.Button == MouseButtons.Left && node.HasChildren && IsInExpandPlus(node, e.Location)
				&& (CellPainter == null || CellPainter.IsExpandButtonVisible(node)))
			{
				node.Expanded = !node.Expanded;
				return;
			}
			// A right click on a selected node keeps the selection and moves only the focus,
			// without scrolling.
			if (e.Button == MouseButtons.Right && selection.Contains(node))
			{
				focusedNode = node;
				Invalidate();
				return;
			}
			// Modifiers count only for the left button, so a right click on an unselected node
			// selects it alone.
			SelectWithModifiers(node, e.Button == MouseButtons.Left ? ModifierKeys : Keys.None);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (e.Button == MouseButtons.Right)
			{
				Node node = CalcHitNode(e.Location);
				// A row first; otherwise a point above the header line is a header click and
				// anything else is empty space.
				ContextMenuLocationType type = node != null ? ContextMenuLocationType.ItemSimpleClick
					: (e.Y < HeaderHeight ? ContextMenuLocationType.ColumnHeaderClick : ContextMenuLocationType.EmptySpaceClick);
				OnShowContextMenu(type, node, e.Location);
			}
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			Node node = CalcHitNode(e.Location);
			// Clicks on the box already toggle in OnMouseDown, so the double click toggles only on
			// the rest of the row.
			if (e.Button == MouseButtons.Left && node != null && node.HasChildren && !IsInExpandPlus(node, e.Location))
			{
				node.Expanded = !node.Expanded;
			}
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			// One notch, delta 120, moves by the system's wheel lines, up for a positive delta:
			// with 3 lines per notch it scrolls 3 rows. Smaller deltas round down to 0, and the
			// setter clamps the result.
			VScrollValue = VScrollValue - e.Delta / 120 * SystemInformation.MouseWheelScrollLines;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			EnsureLayout();
			if (visibleNodes.Count == 0)
			{
				return;
			}
			// -1 when nothing is focused, so Up or Down picks row 0.
			int index = focusedNode != null ? visibleNodes.IndexOf(focusedNode) : -1;
			int target = index;
			switch (e.KeyCode)
			{
				case Keys.Up:
					target = Math.Max(0, index - 1);
					break;
				case Keys.Down:
					target = Math.Min(visibleNodes.Count - 1, index + 1);
					break;
				case Keys.PageUp:
					target = Math.Max(0, index - VisibleRowCount);
					break;
				case Keys.PageDown:
					target = Math.Min(visibleNodes.Count - 1, index + VisibleRowCount);
					break;
				case Keys.Home:
					target = 0;
					break;
				case Keys.End:
					target = visibleNodes.Count - 1;
					break;
				case Keys.Left:
					// Left collapses an expanded parent first; on a collapsed node or a leaf it
					// moves to the parent.
					if (focusedNode != null && focusedNode.Expanded && focusedNode.HasChildren)
					{
						focusedNode.Expanded = false;
					}
					else if (focusedNode != null && focusedNode.Parent != null)
					{
						target = visibleNodes.IndexOf(focusedNode.Parent);
					}
					break;
				case Keys.Right:
					if (focusedNode != null && focusedNode.HasChildren)
					{
						// Right only expands; it doesn't move to the first child.
						focusedNode.Expanded = true;
					}
					break;
				case Keys.Apps:
					if (focusedNode != null)
					{
						// The menu goes under the focused row; a row scrolled above the top uses
						// row 0.
						Rectangle row = CalcRowRecangle(Math.Max(0, index - VScrollValue));
						OnShowContextMenu(ContextMenuLocationType.ItemSimpleClick, focusedNode, new Point(row.X + 20, row.Bottom));
					}
					return;
				default:
					return;
			}
			// Only Shift is passed on, so Shift with a key extends the run and Ctrl is dropped; a
			// target equal to the current row, as at either end, selects nothing.
			if (target >= 0 && target != index)
			{
				SelectWithModifiers(visibleNodes[target], e.Modifiers & Keys.Shift);
				e.Handled = true;
			}
		}

		/// <summary>
		/// Plain select replaces the selection; Ctrl toggles the node, Shift selects the run of
		/// rows from the focused node (multi-select views only).
		/// </summary>
		private void SelectWithModifiers(Node node, Keys modifiers)
		{
			BeginUpdate();
			try
			{
				// Ctrl toggles the node and then focuses it.
				if (MultiSelect && (modifiers & Keys.Control) == Keys.Control)
				{
					if (selection.Contains(node))
					{
						selection.Remove(node);
					}
					else
					{
						selection.Add(node);
					}
				}
				else if (MultiSelect && (modifiers & Keys.Shift) == Keys.Shift && focusedNode != null)
				{
					// The run goes from the focused node to this one, and focus stays on the
					// anchor so later Shift selections extend from it; when either node is not
					// shown the lower index is -1 and nothing is added.
					int from = visibleNodes.IndexOf(focusedNode);
					int to = visibleNodes.IndexOf(node);
					selection.Clear();
					for (int i = Math.Min(from, to); i <= Math.Max(from, to) && i >= 0; i++)
					{
						selection.Add(visibleNodes[i]);
					}
					EnsureVisible(node);
					Invalidate();
					return;
				}
				else
				{
					// Otherwise, including any selection when MultiSelect is off, the node becomes
					// the only selected one.
					selection.Clear();
					selection.Add(node);
				}
				// Focus is set through the property, which scrolls the node into view.
				FocusedNode = node;
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>
		/// Empty here; called on a right-button release and on the Apps key with the place, the
		/// node (null off rows) and a client-coordinate point.
		/// </summary>
		protected virtual void OnShowContextMenu(ContextMenuLocationType type, object contextMenuObject, Point location)
		{
		}

		#endregion
	}
}
