using System.Collections.Generic;
using Devart.Shell.Compare;

namespace Devart.Shell.TextCompare
{
	/// <summary>One text handed to the engine, with the lexer for its language and its conflict blocks.</summary>
	public class CompareTextInfo
	{
		private readonly string text;
		private readonly ILexicalParser lexicalParser;
		private readonly IList<ConflictBlock> conflicts;

		public CompareTextInfo(string text, ILexicalParser lexicalParser, IList<ConflictBlock> conflicts)
		{
			this.text = text ?? string.Empty;
			this.lexicalParser = lexicalParser;
			this.conflicts = conflicts ?? new List<ConflictBlock>();
		}

		public string Text
		{
			get { return this.text; }
		}

		public ILexicalParser LexicalParser
		{
			get { return this.lexicalParser; }
		}

		public IList<ConflictBlock> Conflicts
		{
			get { return this.conflicts; }
		}
	}
}
