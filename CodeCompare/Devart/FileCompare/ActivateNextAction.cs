using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>Focuses the next pane (after the last, the first).</summary>
	public class ActivateNextAction : ActivateUnitAction
	{
		public ActivateNextAction(FileCompareControl compareControl)
			: base(compareControl)
		{
		}

		protected override CompareUnit GetUnit()
		{
			return GetRelativeUnit(1);
		}
	}
}
