using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>Exchanges the left and center panes.</summary>
	public class SwapLeftCenterAction : SwapUnitsAction
	{
		public SwapLeftCenterAction(TextCompareControl compareControl)
			: base(compareControl, UnitIndex.Left, UnitIndex.Base)
		{
		}
	}
}
