/*
 * Toggle command that switches the layout manager between stacked and side-by-side panes; Latched
 * reads the same flag, so a checked state always shows the current layout.
 */
using Devart.Common.IoC;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>Shows the panes one above the other instead of side by side, and back.</summary>
	public class HorizontalLayoutAction : IAction, ILatchedAction
	{
		private readonly TextCompareControl _compareControl;

		public HorizontalLayoutAction(TextCompareControl compareControl)
		{
			_compareControl = compareControl;
		}

		public bool Enabled
		{
			get { return true; }
		}

		public bool Latched
		{
			get { return _compareControl.LayoutManager.IsHorizontal; }
		}

		public string Description
		{
			get { return "Horizontal layout"; }
		}

		public bool Execute(params object[] args)
		{
			// Reads the flag and inverts it in one step, so repeated calls alternate between the
			// two layouts.
			_compareControl.LayoutManager.IsHorizontal = !_compareControl.LayoutManager.IsHorizontal;
			return true;
		}
	}
}
