using System.Collections.Generic;

namespace Devart.Shell.TextCompare
{
	public interface ITextCompareEngineEx : ITextCompareEngine
	{
		/// <summary>Pairs the lines of a changed block by similarity.</summary>
		bool FindSimilarLines { get; set; }

		/// <summary>
		/// Compares each pair of aligned regions; the differences of a region are stored in its
		/// Results and its State is set.
		/// </summary>
		void CompareTexts(CompareTextInfo source, CompareTextInfo target, List<StructureResult> regions);

		/// <summary>
		/// Compares mine and theirs each with the base (the middle text) and finds the changed
		/// regions of the base: one-sided changes, identical changes on both sides, conflicts.
		/// </summary>
		ThreeWayCompareResults CompareTexts(CompareTextInfo mine, CompareTextInfo baseText, CompareTextInfo theirs);
	}
}
