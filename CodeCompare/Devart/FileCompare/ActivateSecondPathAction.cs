/*
 * Moves the focus to the path box of the second visible pane, and is disabled while fewer than two
 * panes are visible.
 */
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>Focuses the path box of the second pane.</summary>
	public class ActivateSecondPathAction : ActivateUnitAction
	{
		public ActivateSecondPathAction(FileCompareControl compareControl)
			: base(compareControl)
		{
		}

		protected override CompareUnit GetUnit()
		{
			return GetVisibleUnit(1);
		}

		protected override bool ActivatePath
		{
			get { return true; }
		}
	}
}
