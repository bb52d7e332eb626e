using System;
using System.Drawing;
using System.Windows.Forms;
using Devart.Common;

namespace Devart.Shell
{
	/// <summary>
	/// A text editor as the shell and the compare panes use it.
	/// </summary>
	public interface ITextEditor : IDisposable
	{
		string Text { get; set; }

		int TextLength { get; }

		bool Modified { get; set; }

		bool ReadOnly { get; set; }

		/// <summary>The document the editor edits, or null when it edits no shell document.</summary>
		IDocument Document { get; }

		object UndoManager { get; }

		/// <summary>Location is the start (column, line); Width/Height the distance to the end.</summary>
		Rectangle Selection { get; set; }

		string SelectedText { get; }

		Point CaretPosition { get; set; }

		object DragDropTarget { get; }

		event TextChangedEventHandler TextChanged;

		event EventHandler CaretPositionChanged;

		event KeyEventHandler KeyUp;

		event KeyEventHandler KeyDown;

		event EventHandler KeyPressed;

		event EventHandler<StringEventArgs> Pasted;

		ITextMarkerCollection Markers { get; }

		int GetLineLength(int lineIndex);

		void GetScrollInfo(bool vertical, out int minimum, out int maximum, out int position, out int visibleUnits);

		void ResetSelection();

		void Activate();

		ISpanTracker GetSpanTracker();

		object GetProperty(string propertyName);

		void SetProperty(string propertyName, object value);
	}
}
