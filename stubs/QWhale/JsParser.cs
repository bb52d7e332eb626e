// Stand-in for the QWhale.Syntax JavaScript lexer (third-party QWhale syntax library, not available
// here): the shared scanner with JavaScript comments and reserved words.
using System.Collections.Generic;

namespace QWhale.Syntax.Parsers
{
	public class JsParser : LexParser
	{
		private static readonly HashSet<string> reswords = new HashSet<string> { "break", "case", "catch", "class", "const", "continue", "debugger", "default", "delete", "do", "else", "export", "extends", "false", "finally", "for", "function", "if", "import", "in", "instanceof", "let", "new", "null", "return", "super", "switch", "this", "throw", "true", "try", "typeof", "var", "void", "while", "with", "yield" };

		protected override ICollection<string> Reswords
		{
			get { return reswords; }
		}

		protected override bool IsLineComment(string text, int pos)
		{
			return text[pos] == '/' && pos + 1 < text.Length && text[pos + 1] == '/';
		}
	}
}
