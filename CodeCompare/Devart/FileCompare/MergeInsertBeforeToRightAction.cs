using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>Inserts the left block of the current difference before the right one.</summary>
	public class MergeInsertBeforeToRightAction : MergeBlockAction
	{
		public MergeInsertBeforeToRightAction(TextCompareControl compareControl)
			: base(compareControl, true)
		{
		}

		protected override bool Apply(CompareUnit source, CompareUnit target, int index)
		{
			return CompareControl.InsertBlock(source, target, index, false);
		}
	}
}
