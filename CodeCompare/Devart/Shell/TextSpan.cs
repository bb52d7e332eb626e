using System.Drawing;

namespace Devart.Shell
{
	/// <summary>
	/// A stretch of text from Start to End; X is the column and Y the line, both zero-based.
	/// </summary>
	public struct TextSpan
	{
		public Point Start;
		public Point End;

		public TextSpan(int startColumn, int startLine, int endColumn, int endLine)
		{
			this.Start = new Point(startColumn, startLine);
			this.End = new Point(endColumn, endLine);
		}

		public int Left
		{
			get { return this.Start.X; }
			set { this.Start.X = value; }
		}

		public int Top
		{
			get { return this.Start.Y; }
			set { this.Start.Y = value; }
		}

		public int Right
		{
			get { return this.End.X; }
			set { this.End.X = value; }
		}

		public int Bottom
		{
			get { return this.End.Y; }
			set { this.End.Y = value; }
		}
	}
}
