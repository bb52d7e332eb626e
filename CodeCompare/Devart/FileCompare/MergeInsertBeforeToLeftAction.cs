using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>Inserts the right block of the current difference before the left one.</summary>
	public class MergeInsertBeforeToLeftAction : MergeBlockAction
	{
		public MergeInsertBeforeToLeftAction(TextCompareControl compareControl)
			: base(compareControl, false)
		{
		}

		protected override bool Apply(CompareUnit source, CompareUnit target, int index)
		{
			return CompareControl.InsertBlock(source, target, index, false);
		}
	}
}
