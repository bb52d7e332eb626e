using System;
using System.Collections.Generic;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// Runs the comparisons of neighbouring panes with the control's comparer and keeps the last
	/// result of each pair.
	/// </summary>
	public class ComparerManager
	{
		private readonly TextCompareControl.TextComparer comparer;
		private readonly Dictionary<KeyValuePair<CompareUnit, CompareUnit>, TextCompareControl.CompareCompletedResult> results = new Dictionary<KeyValuePair<CompareUnit, CompareUnit>, TextCompareControl.CompareCompletedResult>();
		private int running;

		public ComparerManager(TextCompareControl.TextComparer comparer)
		{
			this.comparer = comparer;
		}

		public event EventHandler CompareCompleted;

		public TextCompareControl.TextComparer Comparer
		{
			get { return this.comparer; }
		}

		/// <summary>True while a comparison is running.</summary>
		public bool HasComparisons
		{
			get { return this.running > 0; }
		}

		/// <summary>The last result of the pair (source, target), or null when it was not compared.</summary>
		public TextCompareControl.CompareCompletedResult GetCurrentCompareCompletedResult(CompareUnit source, CompareUnit target)
		{
			TextCompareControl.CompareCompletedResult result;
			if (source == null || target == null)
				return null;
			return this.results.TryGetValue(new KeyValuePair<CompareUnit, CompareUnit>(source, target), out result) ? result : null;
		}

		internal TextCompareControl.CompareCompletedResult Compare(CompareUnit source, CompareUnit target)
		{
			this.running++;
			TextCompareControl.CompareCompletedResult result;
			try
			{
				result = this.comparer.Compare(source, target);
				this.results[new KeyValuePair<CompareUnit, CompareUnit>(source, target)] = result;
			}
			finally
			{
				this.running--;
			}
			return result;
		}

		internal void RaiseCompareCompleted()
		{
			EventHandler handler = this.CompareCompleted;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		internal void Clear()
		{
			this.results.Clear();
		}
	}
}
