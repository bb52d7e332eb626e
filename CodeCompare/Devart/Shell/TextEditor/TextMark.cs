using System.Drawing;

namespace Devart.Shell.TextEditor
{
	/// <summary>
	/// A coloured background in the editor: whole lines (Length below zero) or a column span of one
	/// line (an in-line change).
	/// </summary>
	public struct TextMark
	{
		public TextMark(int line, int lineCount, Color color)
		{
			this.Line = line;
			this.LineCount = lineCount;
			this.Column = 0;
			this.Length = -1;
			this.Color = color;
		}

		public TextMark(int line, int column, int length, Color color)
		{
			this.Line = line;
			this.LineCount = 1;
			this.Column = column;
			this.Length = length;
			this.Color = color;
		}

		public int Line;
		public int LineCount;
		public int Column;
		public int Length;
		public Color Color;

		public bool IsWholeLine
		{
			get { return this.Length < 0; }
		}
	}
}
