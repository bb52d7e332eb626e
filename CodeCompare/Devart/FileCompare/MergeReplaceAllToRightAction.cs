using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>Replaces every differing block of the right pane with the left one.</summary>
	public class MergeReplaceAllToRightAction : MergeBlockAction
	{
		public MergeReplaceAllToRightAction(TextCompareControl compareControl)
			: base(compareControl, true)
		{
		}

		protected override bool NeedsCurrentBlock
		{
			get { return false; }
		}

		protected override bool Apply(CompareUnit source, CompareUnit target, int index)
		{
			return CompareControl.ReplaceAll(source, target);
		}
	}
}
