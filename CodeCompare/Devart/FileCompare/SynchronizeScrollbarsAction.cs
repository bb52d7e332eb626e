/*
 * Always-enabled toggle for the compare control's scroll synchronization option. Latched reports
 * the option's current value, and each Execute flips it, so one action turns the option both on
 * and off.
 */
using Devart.Common.IoC;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>Turns the synchronised scrolling of the panes on or off.</summary>
	public class SynchronizeScrollbarsAction : IAction, ILatchedAction
	{
		private readonly TextCompareControl _compareControl;

		public SynchronizeScrollbarsAction(TextCompareControl compareControl)
		{
			_compareControl = compareControl;
		}

		public bool Enabled
		{
			get { return true; }
		}

		public bool Latched
		{
			get { return _compareControl.Options.EnableScrollSynchronization; }
		}

		public string Description
		{
			get { return "Synchronize scrolling"; }
		}

		public bool Execute(params object[] args)
		{
			// Writes straight to the control's Options and always reports success.
			_compareControl.Options.EnableScrollSynchronization = !_compareControl.Options.EnableScrollSynchronization;
			return true;
		}
	}
}
