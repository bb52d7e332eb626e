using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>Exchanges the right and center panes.</summary>
	public class SwapRightCenterAction : SwapUnitsAction
	{
		public SwapRightCenterAction(TextCompareControl compareControl)
			: base(compareControl, UnitIndex.Right, UnitIndex.Base)
		{
		}
	}
}
