/*
 * Command that moves to the next difference forward from the caret; both the enabled check and the
 * move pass true, meaning the forward direction, to the comparison control.
 */
using Devart.Common.IoC;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>Selects the next difference after the caret of the active pane.</summary>
	public class NavigateToNextAction : IAction
	{
		private readonly TextCompareControl _compareControl;

		public NavigateToNextAction(TextCompareControl compareControl)
		{
			_compareControl = compareControl;
		}

		public bool Enabled
		{
			get { return _compareControl.HasDifference(true); }
		}

		public string Description
		{
			get { return "Next difference"; }
		}

		public bool Execute(params object[] args)
		{
			return _compareControl.NavigateToDifference(true);
		}
	}
}
