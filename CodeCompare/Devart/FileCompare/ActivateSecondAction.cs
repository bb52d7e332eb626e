/*
 * Focuses the pane at place 1 of the visible order. With fewer than two panes shown, the action is
 * disabled.
 */
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>Focuses the second pane.</summary>
	public class ActivateSecondAction : ActivateUnitAction
	{
		public ActivateSecondAction(FileCompareControl compareControl)
			: base(compareControl)
		{
		}

		protected override CompareUnit GetUnit()
		{
			return GetVisibleUnit(1);
		}
	}
}
