using Devart.Common.IoC;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>
	/// Selects the next conflict of a three-way comparison: a region of the base that mine and
	/// theirs both changed, differently.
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
			get { return _compareControl.HasConflict(true); }
		}

		public string Description
		{
			get { return "Next conflict"; }
		}

		public bool Execute(params object[] args)
		{
			return _compareControl.NavigateToConflict(true);
		}
	}
}
