using System.Collections.Generic;

namespace Devart.Shell.TextCompare
{
	public class FastTextCompareEngine : ITextCompareEngineEx
	{
		private bool ignoreCase;
		private bool ignoreSpaces;
		private bool ignoreNewLines;
		private bool ignoreComments;
		private bool findSimilarLines;
		private SymbolComparisonType symbolComparison = SymbolComparisonType.CaseSensitive;

		public bool IgnoreCase
		{
			get { return this.ignoreCase; }
			set { this.ignoreCase = value; }
		}

		public bool IgnoreSpaces
		{
			get { return this.ignoreSpaces; }
			set { this.ignoreSpaces = value; }
		}

		public bool IgnoreNewLines
		{
			get { return this.ignoreNewLines; }
			set { this.ignoreNewLines = value; }
		}

		public bool IgnoreComments
		{
			get { return this.ignoreComments; }
			set { this.ignoreComments = value; }
		}

		public bool FindSimilarLines
		{
			get { return this.findSimilarLines; }
			set { this.findSimilarLines = value; }
		}

		public SymbolComparisonType SymbolComparison
		{
			get { return this.symbolComparison; }
			set { this.symbolComparison = value; }
		}

		public ITextCompareResults CompareTexts(CompareTextInfo source, CompareTextInfo target)
		{
			return new TextCompareResults();
		}

		public void CompareTexts(CompareTextInfo source, CompareTextInfo target, List<StructureResult> regions)
		{
			foreach (StructureResult region in regions)
			{
				region.Results = new TextCompareResults();
				region.State = ComparisonState.Identical;
			}
		}
	}
}
