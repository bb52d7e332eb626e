namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// The blocks of one pane from its last comparison with a neighbouring pane.
	/// </summary>
	public sealed class ResultsContainer
	{
		public IComparedBlocks Blocks { get; set; }

		/// <summary>The neighbour's blocks, pairwise matching Blocks.</summary>
		public IComparedBlocks OtherBlocks { get; set; }

		public CompareUnit OtherUnit { get; set; }

		/// <summary>The moved blocks of this pane and, pairwise, where each went in the neighbour.</summary>
		public IComparedBlocks MoveBlocks { get; set; }

		public IComparedBlocks OtherMoveBlocks { get; set; }

		public bool IsEmpty
		{
			get { return this.Blocks == null; }
		}

		public void Clear()
		{
			this.Blocks = null;
			this.OtherBlocks = null;
			this.OtherUnit = null;
			this.MoveBlocks = null;
			this.OtherMoveBlocks = null;
		}
	}
}
