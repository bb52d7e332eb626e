/*
 * Adapts a CustomSyntaxEdit control to ITextEditorEx for a compare pane. The constructor creates
 * the control and turns its TextChangedEx, Scrolled and GotFocus events into this object's
 * TextChanged, ScrollChanged and Activated events. It also routes LinesReplaced to the span
 * tracker. Most other members forward straight to the control, while a name-keyed property bag is
 * kept here.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.TextCompare;

namespace Devart.Shell.TextEditor
{
	/// <summary>
	/// The editor of a compare pane: exposes a TextEditControl through ITextEditorEx.
	/// </summary>
	public class PaneTextEditor : ITextEditorEx
	{
		private readonly CustomSyntaxEdit control;
		/// <summary>
		/// The bag behind GetProperty and SetProperty; it belongs to this editor, not to the
		/// control.
		/// </summary>
		private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
		private readonly SpanTracker spanTracker = new SpanTracker();
		/// <summary>
		/// The backing delegate of TextChanged. The control's TextChangedEx handler calls it, each
		/// time with a new TextChangedEventArgs.
		/// </summary>
		private TextChangedEventHandler textChanged;

		public PaneTextEditor()
		{
			this.control = new CustomSyntaxEdit();
			this.control.TextChangedEx += delegate
			{
				if (this.textChanged != null)
					this.textChanged(this, new TextChangedEventArgs());
			};
			// Every line replacement the control reports goes to the tracker's Shift, so the
			// tracker returned by GetSpanTracker sees each edit.
			this.control.LinesReplaced += this.spanTracker.Shift;
			this.control.Scrolled += delegate
			{
				// Each scroll of the control is reported as ScrollChanged with the argument true.
				if (this.ScrollChanged != null)
					this.ScrollChanged(this, true);
			};
			this.control.GotFocus += delegate
			{
				if (this.Activated != null)
					this.Activated(this, EventArgs.Empty);
			};
		}

		public CustomSyntaxEdit EditControl
		{
			get { return this.control; }
		}

		public Control Control
		{
			get { return this.control; }
		}

		public event TextChangedEventHandler TextChanged
		{
			add { this.textChanged += value; }
			remove { this.textChanged -= value; }
		}

		public event EventHandler CaretPositionChanged
		{
			// Handlers go directly onto the control's CaretMoved event, so removing one here
			// removes it there.
			add { this.control.CaretMoved += value; }
			remove { this.control.CaretMoved -= value; }
		}

		public event ScrollChangesEventHandler ScrollChanged;

		public event KeyEventHandler KeyUp { add { } remove { } }

		public event KeyEventHandler KeyDown { add { } remove { } }

		public event EventHandler KeyPressed { add { } remove { } }

		public event EventHandler<Devart.Common.StringEventArgs> Pasted { add { } remove { } }

		public event EventHandler Activated;

		public event PaintEventHandler TextPainted
		{
			add { this.control.Paint += value; }
			remove { this.control.Paint -= value; }
		}

		public void Redraw(bool immediately)
		{
			// Invalidate only queues a repaint; Update then paints at once when immediately is
			// true.
			this.control.Invalidate();
			if (immediately)
				this.control.Update();
		}

		public virtual string Text
		{
			get { return this.control.Text; }
			set { this.control.Text = value; }
		}

		public int TextLength
		{
			get { return this.control.TextLength; }
		}

		public virtual bool Modified
		{
			get { return this.control.Modified; }
			set { this.control.Modified = value; }
		}

		public bool ReadOnly
		{
			get { return this.control.ReadOnly; }
			set { this.control.ReadOnly = value; }
		}

		public virtual IDocument Document
		{
			get { return null; }
		}

		public object UndoManager
		{
			get { return this.control; }
		}

		public Rectangle Selection
		{
			get { return this.control.SelectionBounds; }
			set { this.control.SelectionBounds = value; }
		}

		public string SelectedText
		{
			get { return this.control.SelectedText; }
		}

		public Point CaretPosition
		{
			get { return this.control.Caret; }
			set { this.control.Caret = value; }
		}

		public object DragDropTarget
		{
			get { return this.control; }
		}

		public ITextMarkerCollection Markers
		{
			get { return null; }
		}

		public int LinesCount
		{
			get { return this.control.LineCount; }
		}

		public int FirstVisibleLine
		{
			get { return this.control.FirstVisibleLine; }
			set { this.control.FirstVisibleLine = value; }
		}

		public int VisibleLinesCount
		{
			get { return this.control.VisibleLineCount; }
		}

		public string GetLine(int lineIndex)
		{
			return this.control.GetLine(lineIndex);
		}

		public int GetLineLength(int lineIndex)
		{
			return this.control.GetLine(lineIndex).Length;
		}

		public void GetScrollInfo(bool vertical, out int minimum, out int maximum, out int position, out int visibleUnits)
		{
			minimum = maximum = position = visibleUnits = 0;
		}

		public int GetLineTop(int lineIndex)
		{
			return this.control.LineToY(lineIndex);
		}

		public void ResetSelection()
		{
			this.control.Caret = this.control.Caret;
		}

		public void Activate()
		{
			this.control.Focus();
		}

		public ISpanTracker GetSpanTracker()
		{
			return this.spanTracker;
		}

		public object GetProperty(string propertyName)
		{
			object value;
			// An unknown name gives null, the same as a name that was set to null.
			return this.properties.TryGetValue(propertyName, out value) ? value : null;
		}

		public void SetProperty(string propertyName, object value)
		{
			this.properties[propertyName] = value;
		}

		public void SetMarks(IList<TextMark> marks)
		{
			this.control.SetMarks(marks);
		}

		public void SelectLines(int startLine, int lineCount)
		{
			// Scrolling after selecting brings the start of the selected block into view.
			this.control.SelectLines(startLine, lineCount);
			this.control.ScrollToLine(startLine);
		}

		public IList<BlockScope> HiddenRanges
		{
			get { return this.control.HiddenRanges; }
			set { this.control.HiddenRanges = value; }
		}

		public bool ReplaceText(Point startPosition, Point endPosition, string replaceText)
		{
			// A read-only control is left untouched, and the false return tells the caller that
			// nothing was replaced.
			if (this.control.ReadOnly)
				return false;
			this.control.Replace(startPosition, endPosition, replaceText);
			return true;
		}

		public virtual void Dispose()
		{
			// Disposing the editor disposes the wrapped control with it.
			this.control.Dispose();
		}
	}
}
