namespace Devart.Shell.TextCompare
{
	/// <summary>Compares two texts line by line and finds the changed characters inside changed lines.</summary>
	public interface ITextCompareEngine
	{
		bool IgnoreCase { get; set; }

		bool IgnoreSpaces { get; set; }

		bool IgnoreNewLines { get; set; }

		bool IgnoreComments { get; set; }

		/// <summary>The in-line granularity: None (lines only), by word, or by symbol.</summary>
		SymbolComparisonType SymbolComparison { get; set; }

		ITextCompareResults CompareTexts(CompareTextInfo source, CompareTextInfo target);
	}
}
