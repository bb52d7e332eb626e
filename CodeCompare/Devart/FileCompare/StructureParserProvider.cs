/*
 * Picks a structure parser for a file's text from the language type reported for its unit. A
 * language-specific parser is returned only when structure comparison is both enabled and
 * available on the compare control. In every other case, and for languages not listed, the plain
 * StructureParserBase is returned.
 */
using Devart.CodeCompare;

namespace Devart.FileCompare
{
	public class StructureParserProvider
	{
		public readonly FileCompareControl compareControl;
		public StructureParserProvider(FileCompareControl compareControl)
		{
			this.compareControl = compareControl;
		}

		public IStructureParser GetParser(string text, FileCompareUnit unit)
		{
			var parserType = compareControl.LanguageObtainService.GetLanguageParserType(unit);
			if (compareControl.EnableStructureComparison && compareControl.AvailableStructureComparison)
			{
				switch (parserType)
				{
					case CodeParserEnum.CSharp:
						return new CSharpStructureParser(text, compareControl, unit);
					case CodeParserEnum.VisualBasic:
						return new VisualBasicStructureParser(text, compareControl, unit);
					case CodeParserEnum.Cpp:
						return new CtagsElementBuilder(text, compareControl, unit);
					case CodeParserEnum.Java:
					// Java and JavaScript share one builder.
					case CodeParserEnum.JavaScript:
						return new SyntaxOutlineBuilder(text, compareControl, unit);
					case CodeParserEnum.Xml:
						return new XmlStructureParser(text, compareControl, unit);
				}
			}
			return new StructureParserBase(text, compareControl, unit);
		}
	}
}
