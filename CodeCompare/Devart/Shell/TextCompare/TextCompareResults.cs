using System.Collections.Generic;

namespace Devart.Shell.TextCompare
{
	public class TextCompareResults : ITextCompareResults
	{
		private readonly ComparedBlocks sourceBlocks = new ComparedBlocks();
		private readonly ComparedBlocks targetBlocks = new ComparedBlocks();

		public IComparedBlocks SourceBlocks
		{
			get { return this.sourceBlocks; }
		}

		public IComparedBlocks TargetBlocks
		{
			get { return this.targetBlocks; }
		}

		public void Add(ComparedBlock sourceBlock, ComparedBlock targetBlock)
		{
			this.sourceBlocks.Add(sourceBlock);
			this.targetBlocks.Add(targetBlock);
		}

		/// <summary>
		/// Joins the results the engine stored in each region into one flat list, in the order of
		/// the regions (as the structure comparison sorts them).
		/// </summary>
		public static TextCompareResults FromRegions(IEnumerable<StructureResult> regions)
		{
			TextCompareResults flat = new TextCompareResults();
			foreach (StructureResult region in regions)
			{
				ITextCompareResults results = region.Results;
				if (results == null)
					continue;
				for (int i = 0; i < results.SourceBlocks.Count; i++)
					flat.Add(results.SourceBlocks[i], results.TargetBlocks[i]);
			}
			return flat;
		}
	}
}
