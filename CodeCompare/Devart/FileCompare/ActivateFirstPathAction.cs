/*
 * Moves the focus to the path box, rather than the editor, of the first visible pane, and is
 * disabled while no pane is visible.
 */
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>Focuses the path box of the first pane.</summary>
	public class ActivateFirstPathAction : ActivateUnitAction
	{
		public ActivateFirstPathAction(FileCompareControl compareControl)
			: base(compareControl)
		{
		}

		protected override CompareUnit GetUnit()
		{
			return GetVisibleUnit(0);
		}

		protected override bool ActivatePath
		{
			get { return true; }
		}
	}
}
