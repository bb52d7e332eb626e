/*
 * Command that moves to the difference before the caret; it passes false as the direction to the
 * control's check and move, mirroring the next-difference command.
 */
using Devart.Common.IoC;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>Selects the difference before the caret of the active pane.</summary>
	public class NavigateToPreviousAction : IAction
	{
		private readonly TextCompareControl _compareControl;

		public NavigateToPreviousAction(TextCompareControl compareControl)
		{
			_compareControl = compareControl;
		}

		public bool Enabled
		{
			// Disabled when no difference lies before the caret.
			get { return _compareControl.HasDifference(false); }
		}

		public string Description
		{
			get { return "Previous difference"; }
		}

		public bool Execute(params object[] args)
		{
			return _compareControl.NavigateToDifference(false);
		}
	}
}
