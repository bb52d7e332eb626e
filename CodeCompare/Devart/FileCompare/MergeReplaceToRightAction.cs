using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>Replaces the right block of the current difference with the left one.</summary>
	public class MergeReplaceToRightAction : MergeBlockAction
	{
		public MergeReplaceToRightAction(TextCompareControl compareControl)
			: base(compareControl, true)
		{
		}

		protected override bool Apply(CompareUnit source, CompareUnit target, int index)
		{
			return CompareControl.ReplaceBlock(source, target, index);
		}
	}
}
