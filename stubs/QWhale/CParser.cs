// Stand-in for the QWhale.Syntax C/C++ lexer (third-party QWhale syntax library, not available
// here): the shared scanner with C/C++ comments and reserved words.
using System.Collections.Generic;

namespace QWhale.Syntax.Parsers
{
	public class CParser : LexParser
	{
		private static readonly HashSet<string> reswords = new HashSet<string> { "auto", "bool", "break", "case", "catch", "char", "class", "const", "continue", "default", "delete", "do", "double", "else", "enum", "extern", "false", "float", "for", "friend", "goto", "if", "inline", "int", "long", "namespace", "new", "operator", "private", "protected", "public", "return", "short", "signed", "sizeof", "static", "struct", "switch", "template", "this", "throw", "true", "try", "typedef", "typename", "union", "unsigned", "using", "virtual", "void", "volatile", "while" };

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
