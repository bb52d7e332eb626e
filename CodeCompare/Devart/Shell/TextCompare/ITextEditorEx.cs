using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.TextEditor;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// What a compare pane needs from its editor beyond plain editing: line access, scrolling,
	/// marks for the differences and block edits.
	/// </summary>
	public interface ITextEditorEx : ITextEditor
	{
		/// <summary>The window control of the editor (null for a stub editor).</summary>
		Control Control { get; }

		int LinesCount { get; }

		int FirstVisibleLine { get; set; }

		int VisibleLinesCount { get; }

		event ScrollChangesEventHandler ScrollChanged;

		event EventHandler Activated;

		/// <summary>The editor painted its text; a compare pane draws its marks over it.</summary>
		event PaintEventHandler TextPainted;

		string GetLine(int lineIndex);

		/// <summary>Client Y of the top of a line, for drawing the links between panes.</summary>
		int GetLineTop(int lineIndex);

		/// <summary>Repaints the editor, at once or when its window next paints.</summary>
		void Redraw(bool immediately);

		void SetMarks(IList<TextMark> marks);

		void SelectLines(int startLine, int lineCount);

		/// <summary>Line ranges shown collapsed, each to one line; an empty list shows every line.</summary>
		IList<BlockScope> HiddenRanges { get; set; }

		/// <summary>Replaces the text between two (column, line) positions as one undoable edit.</summary>
		bool ReplaceText(Point startPosition, Point endPosition, string replaceText);
	}
}
