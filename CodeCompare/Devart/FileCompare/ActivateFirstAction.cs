/*
 * Focuses the pane at place 0 of the visible order. With no pane shown, the action is disabled.
 */
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>Focuses the first pane.</summary>
	public class ActivateFirstAction : ActivateUnitAction
	{
		public ActivateFirstAction(FileCompareControl compareControl)
			: base(compareControl)
		{
		}

		protected override CompareUnit GetUnit()
		{
			return GetVisibleUnit(0);
		}
	}
}
