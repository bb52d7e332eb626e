using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>Replaces the left block of the current difference with the right one.</summary>
	public class MergeReplaceToLeftAction : MergeBlockAction
	{
		public MergeReplaceToLeftAction(TextCompareControl compareControl)
			: base(compareControl, false)
		{
		}

		protected override bool Apply(CompareUnit source, CompareUnit target, int index)
		{
			return CompareControl.ReplaceBlock(source, target, index);
		}
	}
}
