using System;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// A range of lines: StartLine is the first line, EndLine the line after the last one, so an
	/// empty scope (StartLine == EndLine) marks a point between lines.
	/// </summary>
	public struct BlockScope : IComparable<BlockScope>, IBlockScope
	{
		private int startLine;
		private int endLine;

		public BlockScope(int startLine, int endLine)
		{
			this.startLine = startLine;
			this.endLine = endLine;
		}

		public int StartLine
		{
			get { return this.startLine; }
			set { this.startLine = value; }
		}

		public int EndLine
		{
			get { return this.endLine; }
			set { this.endLine = value; }
		}

		public int LineCount
		{
			get { return this.endLine - this.startLine; }
		}

		/// <summary>Orders by start line, then by end line.</summary>
		public int CompareTo(BlockScope other)
		{
			int result = this.startLine.CompareTo(other.startLine);
			if (result == 0)
				result = this.endLine.CompareTo(other.endLine);
			return result;
		}

		public override string ToString()
		{
			return "[" + this.startLine + ", " + this.endLine + ")";
		}
	}
}
