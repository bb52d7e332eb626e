/*
 * Moves back to the previous conflict of a three-way comparison. It is enabled while the control's
 * HasConflict(false) is true. Execute passes the same false flag to NavigateToConflict and returns
 * that call's result.
 */
using Devart.Common.IoC;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>
	/// Selects the previous conflict of a three-way comparison, as NavigateToNextConflictAction.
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
			get { return _compareControl.HasConflict(false); }
		}

		public string Description
		{
			get { return "Previous conflict"; }
		}

		public bool Execute(params object[] args)
		{
			return _compareControl.NavigateToConflict(false);
		}
	}
}
