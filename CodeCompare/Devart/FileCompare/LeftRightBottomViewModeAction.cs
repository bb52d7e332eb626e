using Devart.Common.IoC;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>View mode: Left and right panes with the base pane below.</summary>
	public class LeftRightBottomViewModeAction : ViewModeAction
	{
		public LeftRightBottomViewModeAction(TextCompareControl compareControl)
			: base(compareControl)
		{
		}

		protected override LayoutInfo GetLayoutInfo()
		{
			return new LayoutInfo(UnitIndex.Left, UnitIndex.Right, UnitIndex.None, UnitIndex.Base);
		}
	}
}
