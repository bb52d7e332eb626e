using Devart.Common.IoC;
using Devart.Shell.TextCompare;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Collapses the unchanged regions of the panes, each to one marker line, and expands them
	/// again; offered where the comparison's option UseOutlining is on.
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
			get { return this.compareControl.Options != null && this.compareControl.Options.UseOutlining; }
		}

		public bool Latched
		{
			get { return this.compareControl.UnchangedRegionsCollapsed; }
		}

		public string Description
		{
			get { return string.Empty; }
		}

		public virtual bool Execute(params object[] args)
		{
			this.compareControl.UnchangedRegionsCollapsed = !this.compareControl.UnchangedRegionsCollapsed;
			return true;
		}
	}
}
