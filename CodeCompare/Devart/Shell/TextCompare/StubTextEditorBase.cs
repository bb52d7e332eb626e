/*
 * Gives a pane with no text an editor that is empty, read-only and zero lines long, so the compare
 * control can lay it out and compare it like any other. Events take handlers but keep none, so
 * they never fire, and setters discard their values. A subclass can change only the virtual
 * members.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.TextEditor;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// Editor of a pane that shows no text (a file that could not be opened): empty, read-only,
	/// with no window of its own.
	/// </summary>
	public abstract class StubTextEditorBase : ITextEditorEx, IStubTextEditor
	{
		/// <summary>
		/// The empty accessors drop every handler, so subscribing is harmless and nothing is ever
		/// raised.
		/// </summary>
		public event TextChangedEventHandler TextChanged { add { } remove { } }

		public event EventHandler CaretPositionChanged { add { } remove { } }

		public event ScrollChangesEventHandler ScrollChanged { add { } remove { } }

		public event KeyEventHandler KeyUp { add { } remove { } }

		public event KeyEventHandler KeyDown { add { } remove { } }

		public event EventHandler KeyPressed { add { } remove { } }

		public event EventHandler<Devart.Common.StringEventArgs> Pasted { add { } remove { } }

		public event EventHandler Activated { add { } remove { } }

		public event PaintEventHandler TextPainted { add { } remove { } }

		public virtual string Text
		{
			get { return string.Empty; }
			set { }
		}

		public int TextLength
		{
			get { return 0; }
		}

		public virtual bool Modified
		{
			get { return false; }
			set { }
		}

		/// <summary>
		/// Unless overridden, this is true, so the compare control's ReplaceLines and ReplaceAll
		/// return false for this pane.
		/// </summary>
		public virtual bool ReadOnly
		{
			get { return true; }
			set { }
		}

		public virtual IDocument Document
		{
			get { return null; }
		}

		public object UndoManager
		{
			get { return null; }
		}

		public Rectangle Selection
		{
			get { return Rectangle.Empty; }
			set { }
		}

		public string SelectedText
		{
			get { return string.Empty; }
		}

		public Point CaretPosition
		{
			get { return Point.Empty; }
			set { }
		}

		public object DragDropTarget
		{
			get { return null; }
		}

		public ITextMarkerCollection Markers
		{
			get { return null; }
		}

		/// <summary>
		/// Null makes the link strip skip painting when either neighbour is a stub.
		/// </summary>
		public Control Control
		{
			get { return null; }
		}

		/// <summary>
		/// With zero lines, UpdateHiddenRanges builds an empty array and hides nothing.
		/// </summary>
		public int LinesCount
		{
			get { return 0; }
		}

		public int FirstVisibleLine
		{
			get { return 0; }
			set { }
		}

		public int VisibleLinesCount
		{
			get { return 0; }
		}

		public int GetLineLength(int lineIndex)
		{
			return 0;
		}

		public void GetScrollInfo(bool vertical, out int minimum, out int maximum, out int position, out int visibleUnits)
		{
			minimum = maximum = position = visibleUnits = 0;
		}

		public string GetLine(int lineIndex)
		{
			return string.Empty;
		}

		/// <summary>
		/// Every line reports a top of 0, so DrawBlock gets equal ends for any block.
		/// </summary>
		public int GetLineTop(int lineIndex)
		{
			return 0;
		}

		public void ResetSelection()
		{
		}

		public virtual void Activate()
		{
		}

		/// <summary>A point of the editor in screen coordinates; a stub has no window of its own.</summary>
		public virtual Point ClientToScreen(Point point)
		{
			return point;
		}

		public virtual void Redraw(bool immediately)
		{
		}

		public ISpanTracker GetSpanTracker()
		{
			return null;
		}

		public object GetProperty(string propertyName)
		{
			return null;
		}

		public void SetProperty(string propertyName, object value)
		{
		}

		public void SetMarks(IList<TextMark> marks)
		{
		}

		public void SelectLines(int startLine, int lineCount)
		{
		}

		/// <summary>
		/// Each get returns a new empty array and the setter drops its value, so UpdateHiddenRanges
		/// skips this editor while not collapsed.
		/// </summary>
		public IList<BlockScope> HiddenRanges
		{
			get { return new BlockScope[0]; }
			set { }
		}

		public bool ReplaceText(Point startPosition, Point endPosition, string replaceText)
		{
			return false;
		}

		public virtual void Dispose()
		{
		}
	}
}
