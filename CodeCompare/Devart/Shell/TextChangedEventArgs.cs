using System;

namespace Devart.Shell
{
	/// <summary>A change of an editor's text: where it starts, and where it ended before and ends now.</summary>
	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs()
		{
		}

		public TextChangedEventArgs(int startLine, int startIndex, int oldEndLine, int oldEndIndex, int newEndLine, int newEndIndex)
		{
			this.StartLine = startLine;
			this.StartIndex = startIndex;
			this.OldEndLine = oldEndLine;
			this.OldEndIndex = oldEndIndex;
			this.NewEndLine = newEndLine;
			this.NewEndIndex = newEndIndex;
		}

		public int StartLine { get; private set; }

		public int StartIndex { get; private set; }

		public int OldEndLine { get; private set; }

		public int OldEndIndex { get; private set; }

		public int NewEndLine { get; private set; }

		public int NewEndIndex { get; private set; }
	}
}
