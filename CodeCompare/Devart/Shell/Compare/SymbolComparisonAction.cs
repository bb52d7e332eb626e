using Devart.Common.IoC;
using Devart.Shell.TextCompare;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Sets how changed lines are compared inside (by line, word or symbol); latched while that
	/// granularity is the current one.
	/// </summary>
	public abstract class SymbolComparisonAction : IAction, ILatchedAction
	{
		private readonly TextCompareControl compareControl;
		private readonly SymbolComparisonType symbolComparison;

		protected SymbolComparisonAction(TextCompareControl compareControl, SymbolComparisonType symbolComparison)
		{
			this.compareControl = compareControl;
			this.symbolComparison = symbolComparison;
		}

		protected TextCompareControl CompereControl
		{
			get { return this.compareControl; }
		}

		protected virtual bool IsLatched
		{
			get { return this.compareControl.SymbolComparison == this.symbolComparison; }
		}

		public bool Latched
		{
			get { return IsLatched; }
		}

		public bool Enabled
		{
			get { return true; }
		}

		public string Description
		{
			get { return this.symbolComparison.ToString(); }
		}

		public virtual bool Execute(params object[] args)
		{
			this.compareControl.SymbolComparison = this.symbolComparison;
			return true;
		}
	}
}
