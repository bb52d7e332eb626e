using System;
using System.Collections.Generic;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// One side of a compared block pair: the lines it covers on its side, the result shared with
	/// its partner, and the in-line differences on its side (for Different blocks).
	/// </summary>
	public class ComparedBlock : IComparable<ComparedBlock>
	{
		private readonly BlockScope scope;
		private readonly IComparedBlockResult result;
		private readonly List<InlineDifference> inlineDifferences = new List<InlineDifference>();

		public ComparedBlock(BlockScope scope, IComparedBlockResult result)
		{
			this.scope = scope;
			this.result = result;
		}

		public BlockScope Scope
		{
			get { return this.scope; }
		}

		public IComparedBlockResult Result
		{
			get { return this.result; }
		}

		public ComparisonState State
		{
			get { return this.result.State; }
		}

		/// <summary>Changed character runs, ordered by line and column.</summary>
		public IList<InlineDifference> InlineDifferences
		{
			get { return this.inlineDifferences; }
		}

		public int CompareTo(ComparedBlock other)
		{
			return this.scope.CompareTo(other.scope);
		}
	}
}
