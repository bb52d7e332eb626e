/*
 * Supplies the C#-specific pieces of the Roslyn structure parser: CSharpElementDescriptionFactory
 * builds the element descriptions, and the source text is parsed into a syntax tree. The symbols
 * named by the file's own #define directives are passed to the parser as predefined symbols, so
 * sections conditioned on them are treated as defined.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.CodeAnalysis.CSharp;

namespace Devart.FileCompare
{
	internal sealed class CSharpStructureParser : RoslynStructureParser
	{
		/// <summary>
		/// One shared compiled regex, matching "#define" directives, is used to collect the
		/// symbols that the file defines for itself.
		/// </summary>
		static private Regex defineRegex = new Regex(@"^\s*\#\s*define\s+(\w+)", RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);

		public CSharpStructureParser(string text, FileCompareControl fileComparer, FileCompareUnit fileCompareUnit)
			: base(text, fileComparer, fileCompareUnit) { }

		protected override RoslynElementDescriptionFactoryBase CreateDescriptionFactory()
		{
			return new CSharpElementDescriptionFactory();
		}

    	protected override Microsoft.CodeAnalysis.SyntaxTree GetSyntaxTree()
		{
			// Distinct drops repeats; two "#define TRACE" lines yield one symbol. The regex
			// matches only line-initial directives, with optional whitespace around the "#".
			List<string> symbols = defineRegex.Matches(GetSourceText()).Cast<Match>().Select(m => m.Groups[1].Value).Distinct().ToList();
            return Microsoft.CodeAnalysis.CSharp.CSharpSyntaxTree.ParseText(GetSourceText(),
                                            Microsoft.CodeAnalysis.CSharp.CSharpParseOptions.Default.WithPreprocessorSymbols(symbols)
			);
		}
	}
}
