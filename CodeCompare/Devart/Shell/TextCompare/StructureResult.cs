namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// A pair of aligned regions (source lines and target lines) that the engine compares with
	/// each other. The engine stores the differences it finds in Results and sets State to
	/// Identical or Modified.
	/// </summary>
	public class StructureResult
	{
		private readonly BlockScope sourceScope;
		private readonly BlockScope targetScope;
		private ComparisonState state;
		private ITextCompareResults results;

		public StructureResult(BlockScope sourceScope, BlockScope targetScope)
		{
			this.sourceScope = sourceScope;
			this.targetScope = targetScope;
			this.state = ComparisonState.Unknown;
		}

		public BlockScope SourceScope
		{
			get { return this.sourceScope; }
		}

		public BlockScope TargetScope
		{
			get { return this.targetScope; }
		}

		public ComparisonState State
		{
			get { return this.state; }
			set { this.state = value; }
		}

		public ITextCompareResults Results
		{
			get { return this.results; }
			set { this.results = value; }
		}
	}
}
