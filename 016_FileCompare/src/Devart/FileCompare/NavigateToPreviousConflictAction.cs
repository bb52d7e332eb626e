using Devart.Common.IoC;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>
	/// Selects the previous conflict of a merge (more than two panes), as NavigateToNextConflictAction.
	/// </summary>
	public class NavigateToPreviousConflictAction : IAction
	{
		private readonly TextCompareControl _compareControl;

		public NavigateToPreviousConflictAction(TextCompareControl compareControl)
		{
			_compareControl = compareControl;
		}

		public bool Enabled
		{
			get { return _compareControl.UnitsContainer.VisibleCount > 2 && _compareControl.HasDifference(false); }
		}

		public string Description
		{
			get { return "Previous conflict"; }
		}

		public bool Execute(params object[] args)
		{
			return Enabled && _compareControl.NavigateToDifference(false);
		}
	}
}
