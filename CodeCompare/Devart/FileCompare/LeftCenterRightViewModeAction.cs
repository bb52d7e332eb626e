/*
 * View-mode command that gives its base class a layout of the left, right and base panes in that
 * slot order, with the fourth slot empty.
 */
using Devart.Common.IoC;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>View mode: Left, center (base) and right panes.</summary>
	public class LeftCenterRightViewModeAction : ViewModeAction
	{
		public LeftCenterRightViewModeAction(TextCompareControl compareControl)
			: base(compareControl)
		{
		}

		protected override LayoutInfo GetLayoutInfo()
		{
			return new LayoutInfo(UnitIndex.Left, UnitIndex.Right, UnitIndex.Base, UnitIndex.None);
		}
	}
}
