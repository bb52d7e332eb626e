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
		/// Drops every block lying inside another block of the same side (a moved element
		/// inside a moved parent), together with its partner on the other side; partners are
		/// found by their shared result.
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
			for (int i = 0; i < blocks.Count; i++)
			{
				BlockScope inner = blocks[i].Scope;
				for (int j = 0; j < blocks.Count; j++)
				{
					BlockScope outer = blocks[j].Scope;
					if (j == i || dropped.Contains(blocks[j].Result) || outer.StartLine > inner.StartLine || inner.EndLine > outer.EndLine)
						continue;
					// Of two equal scopes the later one is dropped.
					if (outer.LineCount > inner.LineCount || j < i)
					{
						dropped.Add(blocks[i].Result);
						break;
					}
				}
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
