/*
 * Exercises FastTextCompareEngine directly on strings. Describe turns results into compact text by
 * joining each source block's state with its source and target line scopes. Inline lists a block's
 * inline differences as line:start+length. A small lexer marks '//' comments so comment ignoring
 * can be tested. The last test feeds hand-built moved blocks to ComparedBlocks.CombineResults.
 */
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Xunit;

public class EngineTests
{
	private static ITextCompareResults Compare(FastTextCompareEngine engine, string source, string target, ILexicalParser lexer = null)
	{
		return engine.CompareTexts(new CompareTextInfo(source, lexer, null), new CompareTextInfo(target, lexer, null));
	}

	private static string Describe(ITextCompareResults results)
	{
		List<string> parts = new List<string>();
		for (int i = 0; i < results.SourceBlocks.Count; i++)
			parts.Add(results.SourceBlocks[i].State + results.SourceBlocks[i].Scope.ToString() + results.TargetBlocks[i].Scope.ToString());
		return string.Join(" ", parts.ToArray());
	}

	private static string Inline(ComparedBlock block)
	{
		List<string> parts = new List<string>();
		foreach (InlineDifference d in block.InlineDifferences)
			parts.Add(d.Line + ":" + d.Start + "+" + d.Length);
		return string.Join(" ", parts.ToArray());
	}

	/// <summary>Marks "//" to the end of the line as a comment, the rest as plain text.</summary>
	private sealed class SlashCommentLexer : ILexicalParser
	{
		public IList<Lexem> Parse(string text, ILexicalParserOptions options)
		{
			List<Lexem> lexems = new List<Lexem>();
			int index = 0;
			// Each match yields one Comment lexem from '//' up to, but not including, the next
			// '\n' or the end of the text. Searching resumes at that newline, so each line holds
			// at most one lexem.
			while ((index = text.IndexOf("//", index)) >= 0)
			{
				int end = text.IndexOf('\n', index);
				if (end < 0)
					end = text.Length;
				lexems.Add(new Lexem(index, end - index, LexemType.Comment, false));
				index = end;
			}
			return lexems;
		}
	}

	[Fact]
	public void FindsChangedInsertedAndDeletedBlocks()
	{
		FastTextCompareEngine engine = new FastTextCompareEngine();
		Assert.Equal("Different[1, 2)[1, 2) RightOnly[4, 4)[4, 5)", Describe(Compare(engine, "a\nb\nc\nd", "a\nX\nc\nd\ne")));
		Assert.Equal("LeftOnly[1, 2)[1, 1)", Describe(Compare(engine, "a\nb\nc", "a\nc")));
		// Line-ending style alone does not count as a difference.
		Assert.Equal("", Describe(Compare(engine, "same\r\ntext", "same\ntext")));
	}

	[Fact]
	public void IgnoreCaseAndSpacesMakeLinesEqual()
	{
		FastTextCompareEngine engine = new FastTextCompareEngine();
		Assert.Equal("Different[0, 1)[0, 1)", Describe(Compare(engine, "Foo  bar", "foo bar")));
		engine.IgnoreCase = true;
		Assert.Equal("Different[0, 1)[0, 1)", Describe(Compare(engine, "Foo  bar", "foo bar")));
		engine.IgnoreSpaces = true;
		Assert.Equal("", Describe(Compare(engine, "Foo  bar", "foo bar")));
		// IgnoreSpaces treats a run of spaces like a single one but does not make a missing space
		// equal, so 'foo bar' still differs from 'foobar'.
		Assert.Equal("Different[0, 1)[0, 1)", Describe(Compare(engine, "foo bar", "foobar")));
	}

	[Fact]
	public void IgnoreLineBreaksKeepsTheLinesAlignedAsIdentical()
	{
		FastTextCompareEngine engine = new FastTextCompareEngine();
		Assert.Equal("Different[1, 3)[1, 2)", Describe(Compare(engine, "x\nf(a,\n  b);\ny", "x\nf(a, b);\ny")));
		engine.IgnoreNewLines = true;
		// With IgnoreNewLines the call split over two lines matches the one-line call, so the
		// block keeps its uneven ranges but is marked Identical.
		Assert.Equal("Identical[1, 3)[1, 2)", Describe(Compare(engine, "x\nf(a,\n  b);\ny", "x\nf(a, b);\ny")));
	}

	[Fact]
	public void IgnoreCommentsUsesTheLexersComments()
	{
		FastTextCompareEngine engine = new FastTextCompareEngine();
		ILexicalParser lexer = new SlashCommentLexer();
		string source = "x = 1; // one\ny = 2;";
		string target = "x = 1;\n// added\ny = 2;";
		Assert.Equal("Different[0, 1)[0, 2)", Describe(Compare(engine, source, target, lexer)));
		engine.IgnoreComments = true;
		Assert.Equal("Identical[1, 1)[1, 2)", Describe(Compare(engine, source, target, lexer)));
	}

	[Fact]
	public void InlineDifferencesByWordAndBySymbol()
	{
		FastTextCompareEngine engine = new FastTextCompareEngine();
		engine.SymbolComparison = SymbolComparisonType.CaseSensitiveAndPunctuationIgnored;
		ITextCompareResults byWord = Compare(engine, "int value1 = 0;", "int value2 = 0;");
		// By word, 'value1' is a single difference starting at column 4 and six characters long;
		// by symbol, only the '2' at column 9 differs.
		Assert.Equal("0:4+6", Inline(byWord.SourceBlocks[0]));
		engine.SymbolComparison = SymbolComparisonType.CaseSensitive;
		ITextCompareResults bySymbol = Compare(engine, "int value1 = 0;", "int value2 = 0;");
		Assert.Equal("0:9+1", Inline(bySymbol.TargetBlocks[0]));
		// A letter two different words happen to share is not shown as kept.
		Assert.Equal("0:4+3", Inline(Compare(engine, "int abc;", "int xbz;").SourceBlocks[0]));
		engine.SymbolComparison = SymbolComparisonType.None;
		Assert.Empty(Compare(engine, "int value1 = 0;", "int value2 = 0;").SourceBlocks[0].InlineDifferences);
	}

	[Fact]
	public void SimilarLinesArePairedInsideAChangedBlock()
	{
		FastTextCompareEngine engine = new FastTextCompareEngine();
		string source = "begin\nint alpha = 1;\nint beta = 2;\nend";
		string target = "begin\nConsole.WriteLine();\nint alpha = 10;\nint beta = 20;\nend";
		Assert.Equal("Different[1, 3)[1, 4)", Describe(Compare(engine, source, target)));
		engine.FindSimilarLines = true;
		// With similar-line pairing, the inserted Console line is split off as RightOnly and each
		// int line pairs with its changed counterpart.
		Assert.Equal("RightOnly[1, 1)[1, 2) Different[1, 2)[2, 3) Different[2, 3)[3, 4)", Describe(Compare(engine, source, target)));
	}

	[Fact]
	public void RegionsAreComparedSeparatelyAndGetTheirState()
	{
		FastTextCompareEngine engine = new FastTextCompareEngine();
		List<StructureResult> regions = new List<StructureResult>();
		regions.Add(new StructureResult(new BlockScope(0, 2), new BlockScope(0, 2)));
		regions.Add(new StructureResult(new BlockScope(2, 3), new BlockScope(2, 4)));
		engine.CompareTexts(new CompareTextInfo("a\nb\nc", null, null), new CompareTextInfo("a\nb\nc\nd", null, null), regions);
		Assert.Equal(ComparisonState.Identical, regions[0].State);
		Assert.Equal(ComparisonState.Modified, regions[1].State);
		Assert.Equal("RightOnly[3, 3)[3, 4)", Describe(TextCompareResults.FromRegions(regions)));
	}

	[Fact]
	public void CombineResultsDropsMovedBlocksNestedInAnotherWithTheirPartner()
	{
		IComparedBlocks source = new ComparedBlocks();
		IComparedBlocks target = new ComparedBlocks();
		IComparedBlockResult outer = new ComparedBlockResult(ComparisonState.Moved);
		IComparedBlockResult inner = new ComparedBlockResult(ComparisonState.Moved);
		source.Add(new ComparedBlock(new BlockScope(2, 4), inner));
		source.Add(new ComparedBlock(new BlockScope(0, 10), outer));
		target.Add(new ComparedBlock(new BlockScope(20, 30), outer));
		target.Add(new ComparedBlock(new BlockScope(20, 22), inner));
		// The inner moved block lies within the outer one on both sides, so it is removed from
		// both lists and only the outer pair remains.
		ComparedBlocks.CombineResults(ref source, ref target);
		Assert.Single(source);
		Assert.Same(outer, target[0].Result);
		Assert.Single(target);
	}
}
