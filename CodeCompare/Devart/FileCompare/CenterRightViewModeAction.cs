/*
 * A view-mode action whose layout holds the Base and Right panes. The third and fourth slots are
 * set to UnitIndex.None.
 */
using Devart.Common.IoC;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>View mode: Base and right panes.</summary>
	public class CenterRightViewModeAction : ViewModeAction
	{
		public CenterRightViewModeAction(TextCompareControl compareControl)
			: base(compareControl)
		{
		}

		protected override LayoutInfo GetLayoutInfo()
		{
			return new LayoutInfo(UnitIndex.Base, UnitIndex.Right, UnitIndex.None, UnitIndex.None);
		}
	}
}
