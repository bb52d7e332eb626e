using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>Inserts the right block of the current difference after the left one.</summary>
	public class MergeInsertAfterToLeftAction : MergeBlockAction
	{
		public MergeInsertAfterToLeftAction(TextCompareControl compareControl)
			: base(compareControl, false)
		{
		}

		protected override bool Apply(CompareUnit source, CompareUnit target, int index)
		{
			return CompareControl.InsertBlock(source, target, index, true);
		}
	}
}
