/*
 * Moves the focus to the path box of the third visible pane, and is disabled while fewer than
 * three panes are visible.
 */
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>Focuses the path box of the third pane.</summary>
	public class ActivateThirdPathAction : ActivateUnitAction
	{
		public ActivateThirdPathAction(FileCompareControl compareControl)
			: base(compareControl)
		{
		}

		protected override CompareUnit GetUnit()
		{
			return GetVisibleUnit(2);
		}

		protected override bool ActivatePath
		{
			get { return true; }
		}
	}
}
