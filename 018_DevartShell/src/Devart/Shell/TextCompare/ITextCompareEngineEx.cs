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
	}
}
