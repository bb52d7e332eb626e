/*
 * View-mode command that gives its base class a layout of the left and base panes in the first two
 * slots, leaving the other two empty.
 */
using Devart.Common.IoC;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>View mode: Left and base panes.</summary>
	public class LeftCenterViewModeAction : ViewModeAction
	{
		public LeftCenterViewModeAction(TextCompareControl compareControl)
			: base(compareControl)
		{
		}

		protected override LayoutInfo GetLayoutInfo()
		{
			return new LayoutInfo(UnitIndex.Left, UnitIndex.Base, UnitIndex.None, UnitIndex.None);
		}
	}
}
