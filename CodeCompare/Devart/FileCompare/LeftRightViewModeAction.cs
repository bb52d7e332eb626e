/*
 * View-mode command that gives its base class a layout of only the left and right panes, with the
 * third and fourth slots empty.
 */
using Devart.Common.IoC;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>View mode: Left and right panes.</summary>
	public class LeftRightViewModeAction : ViewModeAction
	{
		public LeftRightViewModeAction(TextCompareControl compareControl)
			: base(compareControl)
		{
		}

		protected override LayoutInfo GetLayoutInfo()
		{
			return new LayoutInfo(UnitIndex.Left, UnitIndex.Right, UnitIndex.None, UnitIndex.None);
		}
	}
}
