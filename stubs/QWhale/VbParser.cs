// Stand-in for the QWhale.Syntax Visual Basic lexer (third-party QWhale syntax library, not
// available here): the shared scanner with apostrophe comments, double-quoted strings and
// case-insensitive reserved words.
using System.Collections.Generic;

namespace QWhale.Syntax.Parsers
{
	public class VbParser : LexParser
	{
		private static readonly HashSet<string> reswords = new HashSet<string> { "addhandler", "and", "as", "boolean", "byval", "byref", "call", "case", "catch", "class", "const", "dim", "do", "double", "each", "else", "elseif", "end", "enum", "exit", "false", "finally", "for", "function", "get", "handles", "if", "implements", "imports", "in", "inherits", "integer", "interface", "is", "let", "long", "loop", "me", "module", "mustinherit", "mustoverride", "namespace", "new", "next", "not", "nothing", "of", "or", "overridable", "overrides", "private", "property", "protected", "public", "readonly", "return", "select", "set", "shared", "short", "single", "static", "string", "structure", "sub", "then", "throw", "to", "true", "try", "while", "with" };

		protected override ICollection<string> Reswords
		{
			get { return reswords; }
		}

		protected override bool CaseSensitive
		{
			get { return false; }
		}

		protected override bool HasBlockComments
		{
			get { return false; }
		}

		protected override bool IsStringQuote(char ch)
		{
			return ch == '"';
		}

		protected override bool IsLineComment(string text, int pos)
		{
			return text[pos] == '\'' || (pos + 3 < text.Length && string.Compare(text, pos, "rem ", 0, 4, true) == 0);
		}
	}
}
