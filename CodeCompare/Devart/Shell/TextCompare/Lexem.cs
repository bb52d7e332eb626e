using System;
using System.Collections.Generic;

namespace Devart.Shell.TextCompare
{
	/// <summary>A token of a compared text: its place (character offset and length) and kind.</summary>
	public sealed class Lexem
	{
		private readonly int offset;
		private readonly int length;
		private readonly LexemType type;
		private readonly bool isCompound;

		public Lexem(int offset, int length, LexemType type, bool isCompound)
		{
			this.offset = offset;
			this.length = length;
			this.type = type;
			this.isCompound = isCompound;
		}

		public int Offset
		{
			get { return this.offset; }
		}

		public int Length
		{
			get { return this.length; }
		}

		public LexemType Type
		{
			get { return this.type; }
		}

		/// <summary>A compound token is compared as a whole, never character by character.</summary>
		public bool IsCompound
		{
			get { return this.isCompound; }
		}

		/// <summary>
		/// Reads all tokens of a wrapped lexer that was given <paramref name="text"/>. The lexer
		/// reports lines but no columns, so each token is found in the text after the previous
		/// one (the token may be case-folded by the options, hence the case-insensitive search).
		/// </summary>
		public static List<Lexem> ReadTokens(IWrappedParser parser, string text)
		{
			List<Lexem> lexems = new List<Lexem>();
			int position = 0;
			while (parser.NextToken())
			{
				string token = parser.Token;
				if (string.IsNullOrEmpty(token))
					continue;
				int index = text.IndexOf(token, position, StringComparison.OrdinalIgnoreCase);
				if (index < 0)
					continue;
				lexems.Add(new Lexem(index, token.Length, parser.TokenType, parser.IsCompoundToken));
				position = index + token.Length;
			}
			return lexems;
		}
	}
}
