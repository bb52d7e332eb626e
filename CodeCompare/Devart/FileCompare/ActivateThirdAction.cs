/*
 * Focuses the pane at place 2 of the visible order. With fewer than three panes shown, the action
 * is disabled.
 */
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>Focuses the third pane.</summary>
	public class ActivateThirdAction : ActivateUnitAction
	{
		public ActivateThirdAction(FileCompareControl compareControl)
			: base(compareControl)
		{
		}

		protected override CompareUnit GetUnit()
		{
			return GetVisibleUnit(2);
		}
	}
}
