using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>Exchanges the left and right panes.</summary>
	public class SwapLeftRightAction : SwapUnitsAction
	{
		public SwapLeftRightAction(TextCompareControl compareControl)
			: base(compareControl, UnitIndex.Left, UnitIndex.Right)
		{
		}
	}
}
