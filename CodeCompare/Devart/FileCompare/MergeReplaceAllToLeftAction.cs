using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>Replaces every differing block of the left pane with the right one.</summary>
	public class MergeReplaceAllToLeftAction : MergeBlockAction
	{
		public MergeReplaceAllToLeftAction(TextCompareControl compareControl)
			: base(compareControl, false)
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
