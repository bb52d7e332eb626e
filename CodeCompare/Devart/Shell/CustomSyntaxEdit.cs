using System;
using System.Drawing;

namespace Devart.Shell
{
	/// <summary>
	/// The editor control with the editing helpers the documents use: the caret Position, the
	/// Lines with their tab stops, and the Selection that inserts text or unindents.
	/// </summary>
	public class CustomSyntaxEdit : SyntaxEdit
	{
		private readonly SyntaxLines lines;
		private readonly SyntaxSelection selection;

		public CustomSyntaxEdit()
		{
			this.lines = new SyntaxLines(this);
			this.selection = new SyntaxSelection(this);
		}

		public Point Position
		{
			get { return this.Caret; }
			set { this.Caret = value; }
		}

		public SyntaxLines Lines
		{
			get { return this.lines; }
		}

		public new SyntaxSelection Selection
		{
			get { return this.selection; }
		}

		public sealed class SyntaxLines
		{
			private const int TabSize = 4;
			private readonly CustomSyntaxEdit owner;

			public SyntaxLines(CustomSyntaxEdit owner)
			{
				this.owner = owner;
			}

			/// <summary>Tab inserts spaces up to the next tab stop rather than a tab character.</summary>
			public bool UseSpaces { get; set; }

			public string this[int index]
			{
				get { return this.owner.GetLine(index); }
			}

			/// <summary>The character index of a visual column (tabs expanded) of a line.</summary>
			public int TabPosToPos(string line, int pos)
			{
				int column = 0;
				for (int i = 0; i < line.Length; i++)
				{
					if (column >= pos)
						return i;
					column = line[i] == '\t' ? (column / TabSize + 1) * TabSize : column + 1;
				}
				return line.Length + Math.Max(0, pos - column);
			}

			/// <summary>The next tab stop after a column.</summary>
			public int GetTabStop(int pos)
			{
				return (pos / TabSize + 1) * TabSize;
			}
		}

		public sealed class SyntaxSelection
		{
			private readonly CustomSyntaxEdit owner;

			public SyntaxSelection(CustomSyntaxEdit owner)
			{
				this.owner = owner;
			}

			/// <summary>Puts text in place of the selection (at the caret when nothing is selected).</summary>
			public void InsertString(string text)
			{
				this.owner.Replace(this.owner.SelectionStart, this.owner.SelectionEnd, text);
			}

			/// <summary>Removes one tab (or up to four spaces) from the start of each selected line.</summary>
			public void UnIndent()
			{
				Point start = this.owner.SelectionStart, end = this.owner.SelectionEnd;
				for (int line = start.Y; line <= end.Y; line++)
				{
					string text = this.owner.GetLine(line);
					int count = text.StartsWith("\t") ? 1 : 0;
					if (count == 0)
						while (count < 4 && count < text.Length && text[count] == ' ')
							count++;
					if (count > 0)
						this.owner.Replace(new Point(0, line), new Point(count, line), string.Empty);
				}
			}
		}
	}
}
