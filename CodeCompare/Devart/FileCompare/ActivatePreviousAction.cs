using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>Focuses the previous pane (before the first, the last).</summary>
	public class ActivatePreviousAction : ActivateUnitAction
	{
		public ActivatePreviousAction(FileCompareControl compareControl)
			: base(compareControl)
		{
		}

		protected override CompareUnit GetUnit()
		{
			return GetRelativeUnit(-1);
		}
	}
}
