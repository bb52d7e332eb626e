/*
 * An immutable changed region whose three scopes and kind are fixed by the constructor.
 * TextCompareControl picks one pane's scope with GetMergeScope, and it marks and navigates only
 * the blocks that report IsConflict.
 */
namespace Devart.Shell.TextCompare
{
	/// <summary>A changed region of a three-way comparison, with its lines in each of the three texts.</summary>
	public class MergeBlock
	{
		private readonly BlockScope mineScope;
		private readonly BlockScope baseScope;
		private readonly BlockScope theirsScope;
		private readonly MergeBlockKind kind;

		public MergeBlock(BlockScope mineScope, BlockScope baseScope, BlockScope theirsScope, MergeBlockKind kind)
		{
			this.mineScope = mineScope;
			this.baseScope = baseScope;
			this.theirsScope = theirsScope;
			this.kind = kind;
		}

		public BlockScope MineScope
		{
			get { return this.mineScope; }
		}

		public BlockScope BaseScope
		{
			get { return this.baseScope; }
		}

		public BlockScope TheirsScope
		{
			get { return this.theirsScope; }
		}

		public MergeBlockKind Kind
		{
			get { return this.kind; }
		}

		/// <summary>
		/// True only for Conflict; BothSame and one-sided changes are not conflicts.
		/// </summary>
		public bool IsConflict
		{
			get { return this.kind == MergeBlockKind.Conflict; }
		}
	}
}
