/*
 * Splits plain text into lexems in one left-to-right pass, picking each lexem by the class of the
 * character at the current position. Line breaks produce no lexem, so lexem offsets simply skip
 * them. Space runs become Ignored lexems only when a CodeLexicalParserOptions with IgnoreSpaces
 * set is passed.
 */
using System.Collections.Generic;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// The lexer for plain text: words (letters, digits, underscore), runs of white space and
	/// single punctuation symbols. Plain text has no comments.
	/// </summary>
	public class TextLexicalParser : ILexicalParser
	{
		public IList<Lexem> Parse(string text, ILexicalParserOptions options)
		{
			CodeLexicalParserOptions codeOptions = options as CodeLexicalParserOptions;
			bool ignoreSpaces = codeOptions != null && codeOptions.IgnoreSpaces;
			List<Lexem> lexems = new List<Lexem>();
			int i = 0;
			while (i < text.Length)
			{
				char ch = text[i];
				int start = i;
				if (IsWordChar(ch))
				{
					while (i < text.Length && IsWordChar(text[i]))
						i++;
					// The type depends only on the first character: "42" and "9ab" are Number,
					// while "a9" is Identifiers.
					lexems.Add(new Lexem(start, i - start, char.IsDigit(ch) ? LexemType.Number : LexemType.Identifiers, false));
				}
				else if (ch == '\r' || ch == '\n')
					i++;
				else if (char.IsWhiteSpace(ch))
				{
					// A space run stops at a line break, so "a \t\r\n b" gives a two-character run
					// before the break and a one-character run after it.
					while (i < text.Length && char.IsWhiteSpace(text[i]) && text[i] != '\r' && text[i] != '\n')
						i++;
					lexems.Add(new Lexem(start, i - start, ignoreSpaces ? LexemType.Ignored : LexemType.Other, false));
				}
				else
				{
					i++;
					lexems.Add(new Lexem(start, 1, LexemType.Symbol, false));
				}
			}
			return lexems;
		}

		internal static bool IsWordChar(char ch)
		{
			return char.IsLetterOrDigit(ch) || ch == '_';
		}
	}
}
