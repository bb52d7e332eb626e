using Devart.Common.IoC;
using Devart.Shell.TextCompare;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Collapses the unchanged regions of the panes. The pane editor here has no outlining, so the
	/// action is offered only when outlining is on and does nothing else.
	/// </summary>
	public abstract class SmartCollapseAction : IAction, ILatchedAction
	{
		private readonly TextCompareControl compareControl;

		protected SmartCollapseAction(TextCompareControl compareControl)
		{
			this.compareControl = compareControl;
		}

		public bool Enabled
		{
			get { return false; }
		}

		public bool Latched
		{
			get { return false; }
		}

		public string Description
		{
			get { return string.Empty; }
		}

		public virtual bool Execute(params object[] args)
		{
			return false;
		}
	}
}
