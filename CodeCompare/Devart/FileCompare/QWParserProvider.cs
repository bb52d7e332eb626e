using QWhale.Syntax;
using QWhale.Syntax.CSharp;
using QWhale.Syntax.Parsers;

namespace Devart.FileCompare
{
	/// <summary>
	/// Gives the QWhale outline parser for a language (Java and JavaScript structure) and tells
	/// which languages have a lexer that knows comments.
	/// </summary>
	public class QWParserProvider
	{
		public SyntaxParser GetParser(string text, CodeParserEnum parserType)
		{
			SyntaxParser parser = parserType == CodeParserEnum.JavaScript ? new SyntaxParser(new JsParser()) : new CsSyntaxParser();
			parser.Text = text;
			return parser;
		}

		public bool IsSupportPurser(CodeParserEnum parserType)
		{
			switch (parserType)
			{
				case CodeParserEnum.CSharp:
				case CodeParserEnum.VisualBasic:
				case CodeParserEnum.Cpp:
				case CodeParserEnum.Java:
				case CodeParserEnum.JavaScript:
					return true;
				default:
					return false;
			}
		}

		/// <summary>The lexer of a language, or null when it has none.</summary>
		public LexParser GetLexer(CodeParserEnum parserType)
		{
			switch (parserType)
			{
				case CodeParserEnum.CSharp:
				case CodeParserEnum.Java:
					return new CsParser();
				case CodeParserEnum.VisualBasic:
					return new VbParser();
				case CodeParserEnum.Cpp:
					return new CParser();
				case CodeParserEnum.JavaScript:
					return new JsParser();
				default:
					return null;
			}
		}
	}
}
