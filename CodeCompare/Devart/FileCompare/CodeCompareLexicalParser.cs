using System.Collections.Generic;
using Devart.Shell.TextCompare;
using QWhale.Syntax.Parsers;

namespace Devart.FileCompare
{
	/// <summary>
	/// Splits the text of a pane into tokens with the lexer of its language, so comments and
	/// white space are known as such; a pane without a language lexer is split as plain text.
	/// </summary>
	public class CodeCompareLexicalParser : ILexicalParser
	{
		private readonly CodeParserEnum parserType;

		public CodeCompareLexicalParser(FileCompareControl compareControl, FileCompareUnit unit)
		{
			this.parserType = compareControl.LanguageObtainService.GetLanguageParserType(unit);
		}

		public IList<Lexem> Parse(string text, ILexicalParserOptions options)
		{
			IWrappedParser parser = CreateParser(this.parserType);
			if (parser == null)
				return new TextLexicalParser().Parse(text, options);
			((LexParser)parser).SetText(text);
			parser.Options = options;
			return Lexem.ReadTokens(parser, text);
		}

		private static IWrappedParser CreateParser(CodeParserEnum type)
		{
			switch (type)
			{
				case CodeParserEnum.CSharp:
				case CodeParserEnum.Java:
					return new CsWrappedParser();
				case CodeParserEnum.VisualBasic:
					return new VbWrappedParser();
				case CodeParserEnum.Cpp:
					return new CSharpWrappedParser();
				case CodeParserEnum.JavaScript:
					return new JsWrappedParser();
				default:
					return null;
			}
		}
	}
}
