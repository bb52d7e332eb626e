using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>Inserts the left block of the current difference after the right one.</summary>
	public class MergeInsertAfterToRightAction : MergeBlockAction
	{
		public MergeInsertAfterToRightAction(TextCompareControl compareControl)
			: base(compareControl, true)
		{
		}

		protected override bool Apply(CompareUnit source, CompareUnit target, int index)
		{
			return CompareControl.InsertBlock(source, target, index, true);
		}
	}
}
