using System.ComponentModel;
using Devart.Common.IoC;
using Devart.Shell.TextCompare;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Shows a given set of panes. Every change can be vetoed through the static ViewModeChanger
	/// event; the mode is offered only when each of its slots has a pane to show.
	/// </summary>
	public abstract class ViewModeAction : IAction, ILatchedAction
	{
		private readonly TextCompareControl compareControl;

		protected ViewModeAction(TextCompareControl compareControl)
		{
			this.compareControl = compareControl;
		}

		public static event CancelEventHandler ViewModeChanger;

		protected TextCompareControl CompareControl
		{
			get { return this.compareControl; }
		}

		protected abstract LayoutInfo GetLayoutInfo();

		public bool Enabled
		{
			get
			{
				foreach (UnitIndex index in GetLayoutInfo().VisibleOrder)
					if (!this.compareControl.CanShowUnit(index))
						return false;
				return true;
			}
		}

		public bool Latched
		{
			get
			{
				LayoutInfo current = this.compareControl.LayoutManager.LayoutInfo;
				LayoutInfo mode = GetLayoutInfo();
				return current.VisibleOrder.Count == mode.VisibleOrder.Count && current.CenterUnitIndex == mode.CenterUnitIndex && current.BottomUnitIndex == mode.BottomUnitIndex;
			}
		}

		public string Description
		{
			get { return GetType().Name; }
		}

		public bool Execute(params object[] args)
		{
			CancelEventArgs e = new CancelEventArgs();
			CancelEventHandler handler = ViewModeChanger;
			if (handler != null)
				handler(this, e);
			if (e.Cancel)
				return false;
			this.compareControl.LayoutManager.LayoutInfo = GetLayoutInfo();
			return true;
		}
	}
}
