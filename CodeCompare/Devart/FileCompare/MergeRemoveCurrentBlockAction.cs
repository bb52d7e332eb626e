/*
 * Command that deletes, from the active pane, its block of the difference under the caret, pairing
 * the pane with its counterpart to find that difference.
 */
using Devart.Common.IoC;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>Removes the active pane's block of the difference at its caret.</summary>
	public class MergeRemoveCurrentBlockAction : IAction
	{
		private readonly TextCompareControl _compareControl;

		public MergeRemoveCurrentBlockAction(TextCompareControl compareControl)
		{
			_compareControl = compareControl;
		}

		public bool Enabled
		{
			get
			{
				CompareUnit unit = _compareControl.ActiveUnit;
				// Needs an editable active pane whose caret line lies in a difference; with no
				// active pane there is no fallback to a default pane.
				return unit != null && unit.Editor != null && !unit.Editor.ReadOnly && CurrentIndex(unit) >= 0;
			}
		}

		public string Description
		{
			get { return "Remove block"; }
		}

		public bool Execute(params object[] args)
		{
			// Enabled is checked again here so a negative index never reaches RemoveBlock.
			if (!Enabled)
				return false;
			CompareUnit unit = _compareControl.ActiveUnit;
			return _compareControl.RemoveBlock(unit, _compareControl.GetCounterpart(unit), CurrentIndex(unit));
		}

		private int CurrentIndex(CompareUnit unit)
		{
			return _compareControl.FindDifference(unit, _compareControl.GetCounterpart(unit), unit.Editor.Selection.Y);
		}
	}
}
