using System.Collections.Generic;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// The result of a three-way comparison: mine compared with the base (mine is the source,
	/// the base the target), theirs compared with the base, and the changed regions of the base.
	/// The blocks of a conflicting region have IsConflict set in both pair results.
	/// </summary>
	public class ThreeWayCompareResults
	{
		private readonly ITextCompareResults mineResults;
		private readonly ITextCompareResults theirsResults;
		private readonly List<MergeBlock> blocks;

		public ThreeWayCompareResults(ITextCompareResults mineResults, ITextCompareResults theirsResults, List<MergeBlock> blocks)
		{
			this.mineResults = mineResults;
			this.theirsResults = theirsResults;
			this.blocks = blocks;
		}

		public ITextCompareResults MineResults
		{
			get { return this.mineResults; }
		}

		public ITextCompareResults TheirsResults
		{
			get { return this.theirsResults; }
		}

		/// <summary>The changed regions in base order.</summary>
		public IList<MergeBlock> Blocks
		{
			get { return this.blocks; }
		}
	}
}
