using System;
using System.Collections.Generic;
using Devart.Shell.TextCompare;

namespace Devart.Shell
{
	/// <summary>
	/// Keeps tracked line ranges in step with edits: lines put in or taken out above a range
	/// move it, inside it they grow or shrink it.
	/// </summary>
	public sealed class SpanTracker : ISpanTracker
	{
		private readonly Dictionary<int, IBlockScope> spans = new Dictionary<int, IBlockScope>();

		public void SetTrackingSpan(int id, IBlockScope scope)
		{
			this.spans[id] = scope;
		}

		public IBlockScope GetTrackingSpan(int id)
		{
			IBlockScope scope;
			return this.spans.TryGetValue(id, out scope) ? scope : null;
		}

		public void RemoveTrackingSpan(int id)
		{
			this.spans.Remove(id);
		}

		public void UpdateSpans(int startLine, int endLine, int delta)
		{
			Shift(startLine, endLine - startLine, endLine - startLine + delta);
		}

		public void Shift(int line, int removed, int inserted)
		{
			foreach (int id in new List<int>(this.spans.Keys))
			{
				IBlockScope scope = this.spans[id];
				this.spans[id] = new BlockScope(Shift(scope.StartLine, line, removed, inserted), Shift(scope.EndLine, line, removed, inserted));
			}
		}

		private static int Shift(int position, int line, int removed, int inserted)
		{
			if (position >= line + removed)
				return position + inserted - removed;
			return Math.Min(position, line + inserted);
		}
	}
}
