/*
 * Implements a self-painted plain text editor on a WinForms Control. The text is a list of lines,
 * and positions are Points with X as the column and Y as the line. The selection runs from a fixed
 * anchor to the moving caret. Hidden ranges fold several lines into one screen row, so scrolling,
 * painting and hit testing convert between lines and rows with LineToRow and RowToLine. Keyboard
 * edits go through Type into Replace, which snapshots the lines for Undo and raises LinesReplaced,
 * TextChangedEx and CaretMoved.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Devart.Shell.TextCompare;

namespace Devart.Shell.TextEditor
{
	/// <summary>
	/// Plain text editor control used by the compare panes: shows and edits lines of text, scrolls,
	/// selects, and paints line and in-line marks under the text.
	/// </summary>
	public class TextEditControl : Control
	{
		private const int TabSize = 4;
		/// <summary>
		/// The list is never empty: the constructor adds one line, and every later fill comes from
		/// SplitLines or an undo snapshot, each of which has at least one line. Clamp and the key
		/// handlers index the list without checks.
		/// </summary>
		private readonly List<string> lines = new List<string>();
		private readonly VScrollBar vScroll = new VScrollBar();
		private readonly HScrollBar hScroll = new HScrollBar();
		/// <summary>
		/// Each entry is a full copy of the lines plus the caret, taken before an edit. Undo
		/// restores one entry, and the Text setter clears them all.
		/// </summary>
		private readonly Stack<UndoState> undo = new Stack<UndoState>();
		private List<TextMark> marks = new List<TextMark>();
		private List<BlockScope> hiddenRanges = new List<BlockScope>();
		/// <summary>
		/// The caret is the moving end of the selection and the anchor the fixed end. When they are
		/// equal, there is no selection.
		/// </summary>
		private Point caret;
		private Point anchor;
		private bool mouseSelecting;
		private bool modified;
		private bool readOnly;
		/// <summary>
		/// firstLine is a line index that is kept on the first line of its screen row. firstColumn
		/// counts tab-expanded columns, not characters.
		/// </summary>
		private int firstLine;
		private int firstColumn;
		private int charWidth = 7;
		private int lineHeight = 15;

		public TextEditControl()
		{
			this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.Selectable | ControlStyles.ResizeRedraw, true);
			this.Font = new Font(FontFamily.GenericMonospace, 9f);
			this.BackColor = SystemColors.Window;
			this.Cursor = Cursors.IBeam;
			this.lines.Add(string.Empty);
			this.vScroll.Dock = DockStyle.Right;
			this.hScroll.Dock = DockStyle.Bottom;
			// The scroll bar's value is a row, so it is turned back into a line before scrolling.
			this.vScroll.Scroll += delegate { SetFirstLine(RowToLine(this.vScroll.Value)); };
			this.hScroll.Scroll += delegate { this.firstColumn = this.hScroll.Value; Invalidate(); };
			this.Controls.Add(this.vScroll);
			this.Controls.Add(this.hScroll);
			MeasureFont();
		}

		public event EventHandler TextChangedEx;
		/// <summary>An edit replaced lines: first line, lines removed, lines put in their place.</summary>
		public event Action<int, int, int> LinesReplaced;
		public event EventHandler CaretMoved;
		public event EventHandler Scrolled;
		public event EventHandler<HandledParamEventArgs<bool>> TabPressed;

		#region Text

		public override string Text
		{
			// Lines are joined with EndOfLine, so the text comes back with uniform line breaks,
			// whatever mix of breaks SplitLines accepted.
			get { return string.Join(this.EndOfLine, this.lines.ToArray()); }
			set
			{
				SetLines(value);
				// A new text starts with no undo history, the caret and selection at the origin,
				// and the view at the top. Modified is left as it was.
				this.undo.Clear();
				this.caret = this.anchor = Point.Empty;
				this.firstLine = 0;
				UpdateScrollBars();
				Invalidate();
				OnTextChangedEx();
			}
		}

		public string EndOfLine = Environment.NewLine;

		public int LineCount
		{
			get { return this.lines.Count; }
		}

		public int TextLength
		{
			get
			{
				int length = 0;
				foreach (string line in this.lines)
					length += line.Length;
				// For example, lines "ab" and "c" with a two-character EndOfLine give 3 + 1 * 2 =
				// 5, which is the length of Text.
				return length + (this.lines.Count - 1) * this.EndOfLine.Length;
			}
		}

		public string GetLine(int index)
		{
			return index >= 0 && index < this.lines.Count ? this.lines[index] : string.Empty;
		}

		public bool Modified
		{
			get { return this.modified; }
			set { this.modified = value; }
		}

		public bool ReadOnly
		{
			get { return this.readOnly; }
			set { this.readOnly = value; }
		}

		public bool CanUndo
		{
			get { return this.undo.Count > 0; }
		}

		/// <summary>
		/// Replaces the text between two positions (X column, Y line) as one undoable edit and
		/// leaves the caret after the new text.
		/// </summary>
		public void Replace(Point start, Point end, string text)
		{
			// Both ends are clamped into the text and put in order, so callers may pass them
			// either way round, as Type does with the anchor and caret.
			start = Clamp(start);
			end = Clamp(end);
			if (Compare(start, end) > 0)
			{
				Point t = start;
				start = end;
				end = t;
			}
			// The snapshot is taken before any change, so Undo returns to the text as it was
			// before this edit.
			PushUndo();
			string head = this.lines[start.Y].Substring(0, start.X);
			string tail = this.lines[end.Y].Substring(end.X);
			// For example, line "abcdef" with start (2,0), end (4,0) and text "X\nY" gives head
			// "ab", tail "ef" and new lines "abX" and "Yef". One line is removed and two are
			// inserted, LinesReplaced gets (0, 1, 2), and the caret lands at (1,1), just after Y.
			string[] newLines = SplitLines(head + text + tail);
			this.lines.RemoveRange(start.Y, end.Y - start.Y + 1);
			this.lines.InsertRange(start.Y, newLines);
			// LinesReplaced is raised when the lines already hold the new text, but before the
			// caret moves and before TextChangedEx.
			if (this.LinesReplaced != null)
				this.LinesReplaced(start.Y, end.Y - start.Y + 1, newLines.Length);
			int lastLine = start.Y + newLines.Length - 1;
			this.caret = this.anchor = new Point(newLines[newLines.Length - 1].Length - tail.Length, lastLine);
			this.modified = true;
			UpdateScrollBars();
			Invalidate();
			OnTextChangedEx();
			OnCaretMoved();
		}

		public bool Undo()
		{
			if (this.undo.Count == 0)
				return false;
			UndoState state = this.undo.Pop();
			this.lines.Clear();
			this.lines.AddRange(state.Lines);
			// The saved caret is clamped and the selection collapses onto it. An undone text still
			// counts as modified.
			this.caret = this.anchor = Clamp(state.Caret);
			this.modified = true;
			UpdateScrollBars();
			Invalidate();
			OnTextChangedEx();
			return true;
		}

		#endregion

		#region Selection and caret

		public Point Caret
		{
			get { return this.caret; }
			set
			{
				// Setting the caret collapses the selection, scrolls the caret into view and
				// raises CaretMoved.
				this.caret = this.anchor = Clamp(value);
				EnsureVisible(this.caret);
				Invalidate();
				OnCaretMoved();
			}
		}

		/// <summary>
		/// The selection as a rectangle: Location is the start (column, line), Width and Height the
		/// column and line distance to the end, so an empty selection has zero size.
		/// </summary>
		public Rectangle SelectionBounds
		{
			get
			{
				Point s = SelectionStart, e = SelectionEnd;
				// Width and Height may be negative across lines. Start (5,1) and end (2,3) give
				// Width -3 and Height 2, and the setter rebuilds the end from Right and Bottom as
				// (2,3).
				return new Rectangle(s.X, s.Y, e.X - s.X, e.Y - s.Y);
			}
			set
			{
				this.anchor = Clamp(value.Location);
				this.caret = Clamp(new Point(value.Right, value.Bottom));
				Invalidate();
			}
		}

		public Point SelectionStart
		{
			get { return Compare(this.anchor, this.caret) <= 0 ? this.anchor : this.caret; }
		}

		public Point SelectionEnd
		{
			get { return Compare(this.anchor, this.caret) <= 0 ? this.caret : this.anchor; }
		}

		public string SelectedText
		{
			get { return GetText(SelectionStart, SelectionEnd); }
		}

		public void SelectLines(int startLine, int lineCount)
		{
			this.anchor = Clamp(new Point(0, startLine));
			// The caret goes to the start of the line after the block, so the block's last line
			// break is selected too. With lineCount 0, the selection is empty.
			this.caret = Clamp(lineCount > 0 ? new Point(0, startLine + lineCount) : new Point(0, startLine));
			if (startLine + lineCount >= this.lines.Count && lineCount > 0)
				this.caret = new Point(this.lines[this.lines.Count - 1].Length, this.lines.Count - 1);
			Invalidate();
			OnCaretMoved();
		}

		public string GetText(Point start, Point end)
		{
			start = Clamp(start);
			end = Clamp(end);
			if (start.Y == end.Y)
				return this.lines[start.Y].Substring(start.X, Math.Max(0, end.X - start.X));
			StringBuilder sb = new StringBuilder(this.lines[start.Y].Substring(start.X));
			for (int i = start.Y + 1; i < end.Y; i++)
				sb.Append(this.EndOfLine).Append(this.lines[i]);
			sb.Append(this.EndOfLine).Append(this.lines[end.Y].Substring(0, end.X));
			return sb.ToString();
		}

		#endregion

		#region Scrolling and marks

		public int FirstVisibleLine
		{
			get { return this.firstLine; }
			set { SetFirstLine(value); }
		}

		public int VisibleLineCount
		{
			get { return Math.Max(1, (this.ClientSize.Height - this.hScroll.Height) / this.lineHeight); }
		}

		public int LineHeight
		{
			get { return this.lineHeight; }
		}

		/// <summary>
		/// Y of the top of a line in client coordinates (may lie outside the visible area).
		/// </summary>
		public int LineToY(int line)
		{
			// Measured in rows from the first shown row, so lines above it give negative values,
			// and all lines folded into one row share that row's Y.
			return (LineToRow(line) - LineToRow(this.firstLine)) * this.lineHeight;
		}

		/// <summary>
		/// Line ranges shown as one marker row each (sorted, not overlapping); an empty list shows
		/// every line.
		/// </summary>
		public IList<BlockScope> HiddenRanges
		{
			get { return this.hiddenRanges.AsReadOnly(); }
			set
			{
				int first = this.firstLine;
				this.hiddenRanges = new List<BlockScope>(value);
				this.firstLine = RowToLine(LineToRow(this.firstLine));
				UpdateScrollBars();
				Invalidate();
				if (this.firstLine != first && this.Scrolled != null)
					this.Scrolled(this, EventArgs.Empty);
			}
		}

		/// <summary>The screen row of a line: a hidden line is on the marker row of its range.</summary>
		private int LineToRow(int line)
		{
			int row = line;
			foreach (BlockScope range in this.hiddenRanges)
			{
				if (line < range.StartLine)
					break;
				row -= Math.Min(line, range.EndLine - 1) - range.StartLine;
			}
			return row;
		}

		/// <summary>The first line shown on a screen row.</summary>
		private int RowToLine(int row)
		{
			// Walks the ranges in order and pushes the line past the folded lines of each range
			// that starts before it. A range's own row maps to its start line.
			int line = row;
			foreach (BlockScope range in this.hiddenRanges)
				if (line > range.StartLine)
					line += range.LineCount - 1;
			return line;
		}

		private bool IsHiddenRangeStart(int line, out BlockScope range)
		{
			range = this.hiddenRanges.Find(r => r.StartLine == line);
			return range.LineCount > 0;
		}

		public void SetMarks(IList<TextMark> newMarks)
		{
			this.marks = new List<TextMark>(newMarks);
			Invalidate();
		}

		public void ScrollToLine(int line)
		{
			int row = LineToRow(line), first = LineToRow(this.firstLine);
			// A line already on screen stays where it is. Otherwise it is placed about a third of
			// the way down: row 100 with 30 visible rows makes row 90 the first.
			if (row < first || row >= first + VisibleLineCount)
				SetFirstLine(RowToLine(row - VisibleLineCount / 3));
		}

		private void SetFirstLine(int line)
		{
			// The line is clamped to the text and moved to the first line of its row. An unchanged
			// result returns without a repaint or Scrolled.
			int max = Math.Max(0, this.lines.Count - 1);
			line = RowToLine(LineToRow(Math.Max(0, Math.Min(max, line))));
			if (line == this.firstLine)
				return;
			this.firstLine = line;
			// ScrollBar.Value must lie between Minimum and Maximum, so Maximum is raised first
			// when the row lies past it.
			if (this.vScroll.Maximum < LineToRow(line))
				this.vScroll.Maximum = LineToRow(line);
			this.vScroll.Value = LineToRow(line);
			Invalidate();
			if (this.Scrolled != null)
				this.Scrolled(this, EventArgs.Empty);
		}

		private void UpdateScrollBars()
		{
			this.vScroll.Minimum = 0;
			// Maximum is the last row plus one page, less one. With LargeChange at one page, the
			// bar can scroll until the last row is at the top: 100 unfolded lines and 30 visible
			// rows give Maximum 128 and a top value of 99.
			this.vScroll.Maximum = Math.Max(0, LineToRow(this.lines.Count - 1) + VisibleLineCount - 1);
			this.vScroll.LargeChange = VisibleLineCount;
			this.vScroll.SmallChange = 1;
			if (this.firstLine > this.lines.Count - 1)
				this.firstLine = Math.Max(0, this.lines.Count - 1);
			this.vScroll.Value = Math.Min(LineToRow(this.firstLine), this.vScroll.Maximum);
			int longest = 0;
			foreach (string line in this.lines)
				longest = Math.Max(longest, ExpandedLength(line, line.Length));
			int visibleColumns = Math.Max(1, (this.ClientSize.Width - GutterWidth - this.vScroll.Width) / this.charWidth);
			this.hScroll.Minimum = 0;
			this.hScroll.LargeChange = visibleColumns;
			this.hScroll.Maximum = Math.Max(0, longest + visibleColumns - 1);
			this.hScroll.Value = Math.Min(this.firstColumn, this.hScroll.Maximum);
		}

		private void EnsureVisible(Point p)
		{
			// When the point is above the view, its line becomes the first line. When it is below,
			// its row becomes the last visible row.
			if (p.Y < this.firstLine)
				SetFirstLine(p.Y);
			else if (LineToRow(p.Y) >= LineToRow(this.firstLine) + VisibleLineCount)
				SetFirstLine(RowToLine(LineToRow(p.Y) - VisibleLineCount + 1));
		}

		#endregion

		#region Painting

		private int GutterWidth
		{
			// Room for the digits of the line count plus one, in character widths, plus 6 pixels.
			// For example, 250 lines at 7 pixels per character give (3 + 1) * 7 + 6 = 34.
			get { return (this.lines.Count.ToString().Length + 1) * this.charWidth + 6; }
		}

		private void MeasureFont()
		{
			// Measured without a window, so making the control does not make its window.
			Size s = TextRenderer.MeasureText(new string('M', 10), this.Font, Size.Empty, TextFormatFlags.NoPadding);
			// The width of ten M characters divided by ten gives the width of one character of the
			// font.
			this.charWidth = Math.Max(1, s.Width / 10);
			this.lineHeight = Math.Max(1, s.Height + 1);
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			MeasureFont();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			UpdateScrollBars();
		}

		private int ColumnToX(int line, int column)
		{
			// The column is expanded for tabs and shifted by the horizontal scroll, so the result
			// may lie left of the gutter.
			return GutterWidth + (ExpandedLength(GetLine(line), column) - this.firstColumn) * this.charWidth;
		}

		private static int ExpandedLength(string text, int column)
		{
			int v = 0;
			// Each tab jumps to the next multiple of TabSize, and columns past the end of the text
			// count one each. For "a\tb", column 3 gives 5 and column 5 gives 7.
			for (int i = 0; i < column && i < text.Length; i++)
				v = text[i] == '\t' ? (v / TabSize + 1) * TabSize : v + 1;
			return v + Math.Max(0, column - text.Length);
		}

		private static string Expand(string text)
		{
			if (text.IndexOf('\t') < 0)
				return text;
			StringBuilder sb = new StringBuilder();
			foreach (char ch in text)
				if (ch == '\t')
					sb.Append(' ', TabSize - sb.Length % TabSize);
				else
					sb.Append(ch);
			return sb.ToString();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			int gutter = GutterWidth;
			int width = this.ClientSize.Width - this.vScroll.Width;
			int last = Math.Min(this.lines.Count - 1, RowToLine(LineToRow(this.firstLine) + VisibleLineCount));
			g.FillRectangle(SystemBrushes.Control, 0, 0, gutter - 2, this.ClientSize.Height);
			// Whole-line marks are drawn first, so in-line marks, the selection and the text paint
			// over them.
			foreach (TextMark mark in this.marks)
			{
				if (!mark.IsWholeLine)
					continue;
				int top = LineToY(mark.Line);
				// The height runs to the row of the line after the mark and is at least one row.
				int height = Math.Max(this.lineHeight, LineToY(mark.Line + mark.LineCount) - top);
				using (Brush b = new SolidBrush(mark.Color))
				{
					// A mark with LineCount 0 is drawn as a 2-pixel bar straddling the top edge of
					// its line.
					if (mark.LineCount == 0)
						g.FillRectangle(b, gutter, top - 1, width - gutter, 2);
					else
						g.FillRectangle(b, gutter, top, width - gutter, height);
				}
			}
			foreach (TextMark mark in this.marks)
			{
				if (mark.IsWholeLine || mark.Line < this.firstLine || mark.Line > last)
					continue;
				int x1 = ColumnToX(mark.Line, mark.Column);
				// Both ends go through ColumnToX, so tabs inside the mark widen it. The left edge
				// is kept off the gutter, and the width is at least 2 pixels so that an empty mark
				// still shows.
				int x2 = ColumnToX(mark.Line, mark.Column + mark.Length);
				using (Brush b = new SolidBrush(mark.Color))
					g.FillRectangle(b, Math.Max(gutter, x1), LineToY(mark.Line), Math.Max(2, x2 - x1), this.lineHeight);
			}
			Point ss = SelectionStart, se = SelectionEnd;
			for (int i = this.firstLine; i <= last; i++)
			{
				int y = LineToY(i);
				BlockScope hidden;
				if (IsHiddenRangeStart(i, out hidden))
				{
					// A hidden range is one grey row telling how many lines it holds.
					g.FillRectangle(SystemBrushes.Control, gutter, y, width - gutter, this.lineHeight);
					g.DrawLine(SystemPens.GrayText, gutter, y + this.lineHeight / 2, width, y + this.lineHeight / 2);
					TextRenderer.DrawText(g, "... " + hidden.LineCount + " ...", this.Font, new Point(gutter + this.charWidth, y), SystemColors.GrayText, SystemColors.Control, TextFormatFlags.NoPadding);
					// Jumps to the range's last line, so the loop's increment continues at the
					// first line after the fold.
					i = hidden.EndLine - 1;
					continue;
				}
				if (Compare(ss, se) != 0 && i >= ss.Y && i <= se.Y)
				{
					int x1 = i == ss.Y ? ColumnToX(i, ss.X) : gutter;
					// Any selected line other than the selection's last line is filled one
					// character past its end, so the selected line break shows.
					int x2 = i == se.Y ? ColumnToX(i, se.X) : ColumnToX(i, this.lines[i].Length) + this.charWidth;
					g.FillRectangle(this.Focused ? SystemBrushes.Highlight : Brushes.LightGray, Math.Max(gutter, x1), y, Math.Max(0, x2 - Math.Max(gutter, x1)), this.lineHeight);
				}
				TextRenderer.DrawText(g, (i + 1).ToString(), this.Font, new Rectangle(0, y, gutter - 6, this.lineHeight), SystemColors.GrayText, TextFormatFlags.Right | TextFormatFlags.NoPadding);
				string shown = Expand(this.lines[i]);
				if (this.firstColumn < shown.Length)
				{
					Rectangle clip = new Rectangle(gutter, y, width - gutter, this.lineHeight);
					TextRenderer.DrawText(g, shown.Substring(this.firstColumn), this.Font, clip, this.ForeColor, TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine);
				}
			}
			if (this.Focused && this.caret.Y >= this.firstLine && this.caret.Y <= last)
			{
				int x = ColumnToX(this.caret.Y, this.caret.X);
				if (x >= gutter)
					g.DrawLine(Pens.Black, x, LineToY(this.caret.Y), x, LineToY(this.caret.Y) + this.lineHeight - 1);
			}
			base.OnPaint(e);
		}

		#endregion

		#region Input

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			Invalidate();
		}

		protected override bool IsInputKey(Keys keyData)
		{
			// These keys count as input, so OnKeyDown receives them instead of the form using them
			// to move focus.
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Left:
				case Keys.Right:
				case Keys.Up:
				case Keys.Down:
				case Keys.Tab:
				case Keys.Home:
				case Keys.End:
				case Keys.PageUp:
				case Keys.PageDown:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		/// <summary>Typed characters are text, not the menus' mnemonics (Mono offers them to those otherwise).</summary>
		protected override bool IsInputChar(char charCode)
		{
			return true;
		}

		private Point HitTest(int x, int y)
		{
			// The row under y is turned into a line, so a click on a folded row hits the first
			// line of its range.
			int line = Math.Max(0, Math.Min(this.lines.Count - 1, RowToLine(LineToRow(this.firstLine) + y / this.lineHeight)));
			// Half a character is added before dividing, so the click goes to the nearer character
			// boundary. With a 34-pixel gutter, 7-pixel characters and no horizontal scroll, x =
			// 50 gives (50 - 34 + 3) / 7 = 2.
			int visual = Math.Max(0, (x - GutterWidth + this.charWidth / 2) / this.charWidth + this.firstColumn);
			string text = this.lines[line];
			int column = 0;
			// The column is the last one whose tab-expanded position does not pass the clicked
			// visual column, so a click inside a tab lands before the tab.
			while (column < text.Length && ExpandedLength(text, column + 1) <= visual)
				column++;
			return new Point(column, line);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			if (e.Button != MouseButtons.Left)
				return;
			this.caret = HitTest(e.X, e.Y);
			if ((ModifierKeys & Keys.Shift) == 0)
				this.anchor = this.caret;
			this.mouseSelecting = true;
			Invalidate();
			OnCaretMoved();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (!this.mouseSelecting)
				return;
			this.caret = HitTest(e.X, e.Y);
			EnsureVisible(this.caret);
			Invalidate();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			this.mouseSelecting = false;
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			// A standard wheel notch of 120 moves 3 rows, upward for a positive delta.
			SetFirstLine(RowToLine(LineToRow(this.firstLine) - e.Delta / 40));
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Handled)
				return;
			bool shift = e.Shift;
			Point p = this.caret;
			switch (e.KeyCode)
			{
				case Keys.Left: p = p.X > 0 ? new Point(p.X - 1, p.Y) : p.Y > 0 ? new Point(this.lines[p.Y - 1].Length, p.Y - 1) : p; break;
				case Keys.Right: p = p.X < this.lines[p.Y].Length ? new Point(p.X + 1, p.Y) : p.Y < this.lines.Count - 1 ? new Point(0, p.Y + 1) : p; break;
				// Up and Down move by screen rows and step over a folded range. Up from the line
				// after a fold lands on the fold's first line.
				case Keys.Up: p = new Point(p.X, RowToLine(LineToRow(p.Y) - 1)); break;
				case Keys.Down: p = new Point(p.X, RowToLine(LineToRow(p.Y) + 1)); break;
				// Page keys move by lines, not rows, and rely on the Clamp below to stay inside
				// the text.
				case Keys.PageUp: p = new Point(p.X, p.Y - VisibleLineCount); break;
				case Keys.PageDown: p = new Point(p.X, p.Y + VisibleLineCount); break;
				case Keys.Home: p = e.Control ? Point.Empty : new Point(0, p.Y); break;
				case Keys.End: p = e.Control ? new Point(this.lines[this.lines.Count - 1].Length, this.lines.Count - 1) : new Point(this.lines[p.Y].Length, p.Y); break;
				case Keys.Tab:
					// TabPressed gets true for Tab and false for Shift+Tab. Unless a handler sets
					// Handled, a plain Tab types a tab character, and Shift+Tab does nothing.
					HandledParamEventArgs<bool> args = new HandledParamEventArgs<bool>(!shift);
					if (this.TabPressed != null)
						this.TabPressed(this, args);
					if (!args.Handled && !shift)
						Type("\t");
					e.Handled = true;
					return;
				case Keys.Delete:
					// With no selection, the anchor is put one character ahead, or at the start of
					// the next line. The empty Type then removes exactly that character or line
					// break.
					if (Compare(this.anchor, this.caret) == 0)
						this.anchor = p.X < this.lines[p.Y].Length ? new Point(p.X + 1, p.Y) : p.Y < this.lines.Count - 1 ? new Point(0, p.Y + 1) : p;
					Type(string.Empty);
					e.Handled = true;
					return;
				case Keys.Back:
					if (Compare(this.anchor, this.caret) == 0)
						this.anchor = p.X > 0 ? new Point(p.X - 1, p.Y) : p.Y > 0 ? new Point(this.lines[p.Y - 1].Length, p.Y - 1) : p;
					Type(string.Empty);
					e.Handled = true;
					return;
				case Keys.Enter: Type(this.EndOfLine); e.Handled = true; return;
				// Ctrl+A puts the anchor at the start and the caret at the end, and setting shift
				// keeps that anchor below. Without Ctrl, the key is left to OnKeyPress.
				case Keys.A: if (e.Control) { this.anchor = Point.Empty; p = new Point(this.lines[this.lines.Count - 1].Length, this.lines.Count - 1); shift = true; break; } return;
				case Keys.C: if (e.Control) { CopySelection(); e.Handled = true; } return;
				case Keys.X: if (e.Control) { CopySelection(); Type(string.Empty); e.Handled = true; } return;
				case Keys.V: if (e.Control) { if (Clipboard.ContainsText()) Type(Clipboard.GetText()); e.Handled = true; } return;
				case Keys.Z: if (e.Control) { Undo(); e.Handled = true; } return;
				default: return;
			}
			// Every navigation key ends here: the new caret is clamped, the selection collapses
			// unless Shift is held, and the caret is scrolled into view.
			this.caret = Clamp(p);
			if (!shift)
				this.anchor = this.caret;
			EnsureVisible(this.caret);
			Invalidate();
			OnCaretMoved();
			e.Handled = true;
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			// Control characters such as Enter, Backspace and Tab are skipped here, because
			// OnKeyDown handles those keys.
			if (!e.Handled && !char.IsControl(e.KeyChar))
			{
				Type(e.KeyChar.ToString());
				e.Handled = true;
			}
		}

		private void Type(string text)
		{
			// Read-only mode stops typing, pasting, cutting and deleting from the keyboard.
			// Replace called directly still edits.
			if (this.readOnly)
				return;
			Replace(this.anchor, this.caret, text);
			EnsureVisible(this.caret);
		}

		private void CopySelection()
		{
			string text = this.SelectedText;
			if (text.Length > 0)
				Clipboard.SetText(text);
		}

		#endregion

		#region Helpers

		private void SetLines(string text)
		{
			this.lines.Clear();
			this.lines.AddRange(SplitLines(text ?? string.Empty));
		}

		private static string[] SplitLines(string text)
		{
			// CRLF and lone CR both become LF before splitting. An empty text, or one ending in a
			// break, gives a final empty line, so the result always has at least one line: "a\n"
			// gives "a" and "".
			return text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
		}

		private Point Clamp(Point p)
		{
			int line = Math.Max(0, Math.Min(this.lines.Count - 1, p.Y));
			return new Point(Math.Max(0, Math.Min(this.lines[line].Length, p.X)), line);
		}

		private static int Compare(Point a, Point b)
		{
			return a.Y != b.Y ? a.Y.CompareTo(b.Y) : a.X.CompareTo(b.X);
		}

		private void PushUndo()
		{
			// The whole text is copied for every edit, together with the caret from before it.
			this.undo.Push(new UndoState(this.lines.ToArray(), this.caret));
		}

		private void OnTextChangedEx()
		{
			if (this.TextChangedEx != null)
				this.TextChangedEx(this, EventArgs.Empty);
		}

		private void OnCaretMoved()
		{
			if (this.CaretMoved != null)
				this.CaretMoved(this, EventArgs.Empty);
		}

		private sealed class UndoState
		{
			public UndoState(string[] lines, Point caret)
			{
				this.Lines = lines;
				this.Caret = caret;
			}

			public readonly string[] Lines;
			public readonly Point Caret;
		}

		#endregion
	}
}
