using System.Collections.Generic;

namespace Devart.Shell.TextCompare
{
	public class ComparedBlocks : List<ComparedBlock>, IComparedBlocks
	{
		public ComparedBlocks()
		{
		}

		public ComparedBlocks(IEnumerable<ComparedBlock> blocks)
			: base(blocks)
		{
		}

		/// <summary>
		/// Drops every block lying inside an earlier block of the same side (a moved element
		/// inside a moved parent), together with its partner on the other side; partners are
		/// found by their shared result. Both lists must be sorted.
		/// </summary>
		public static void CombineResults(ref IComparedBlocks sourceBlocks, ref IComparedBlocks targetBlocks)
		{
			HashSet<IComparedBlockResult> dropped = new HashSet<IComparedBlockResult>();
			CollectNested(sourceBlocks, dropped);
			CollectNested(targetBlocks, dropped);
			if (dropped.Count == 0)
				return;
			sourceBlocks = Without(sourceBlocks, dropped);
			targetBlocks = Without(targetBlocks, dropped);
		}

		private static void CollectNested(IComparedBlocks blocks, HashSet<IComparedBlockResult> dropped)
		{
			int maxEnd = int.MinValue;
			foreach (ComparedBlock block in blocks)
			{
				if (dropped.Contains(block.Result))
					continue;
				if (block.Scope.StartLine < maxEnd && block.Scope.EndLine <= maxEnd)
					dropped.Add(block.Result);
				else if (block.Scope.EndLine > maxEnd)
					maxEnd = block.Scope.EndLine;
			}
		}

		private static IComparedBlocks Without(IComparedBlocks blocks, HashSet<IComparedBlockResult> dropped)
		{
			ComparedBlocks result = new ComparedBlocks();
			foreach (ComparedBlock block in blocks)
				if (!dropped.Contains(block.Result))
					result.Add(block);
			return result;
		}
	}
}
