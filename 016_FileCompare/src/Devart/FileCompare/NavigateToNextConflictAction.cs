using Devart.Common.IoC;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>
	/// Selects the next conflict of a merge. Conflicts exist only with more than two panes; there
	/// it moves between the differences of the active pane.
	/// </summary>
	public class NavigateToNextConflictAction : IAction
	{
		private readonly TextCompareControl _compareControl;

		public NavigateToNextConflictAction(TextCompareControl compareControl)
		{
			_compareControl = compareControl;
		}

		public bool Enabled
		{
			get { return _compareControl.UnitsContainer.VisibleCount > 2 && _compareControl.HasDifference(true); }
		}

		public string Description
		{
			get { return "Next conflict"; }
		}

		public bool Execute(params object[] args)
		{
			return Enabled && _compareControl.NavigateToDifference(true);
		}
	}
}
