using System;
using System.Collections.Generic;

namespace Devart.Common
{
	/// <summary>
	/// Recently used paths per path box (first, second, third …), newest first, for the
	/// lifetime of the app.
	/// </summary>
	public static class PathHistoryStore
	{
		private const int MaxCount = 20;
		private static readonly Dictionary<int, PathHistory> files = new Dictionary<int, PathHistory>();

		public static PathHistory GetFiles(int index)
		{
			lock (files)
			{
				PathHistory history;
				if (!files.TryGetValue(index, out history))
				{
					history = new PathHistory();
					files.Add(index, history);
				}
				return history;
			}
		}

		public sealed class PathHistory
		{
			private readonly List<string> items = new List<string>();

			public string[] Items
			{
				get
				{
					lock (this.items)
						return this.items.ToArray();
				}
			}

			/// <summary>Puts a path first; an equal path already listed is moved, not repeated.</summary>
			public void AddHistory(string path)
			{
				lock (this.items)
				{
					this.items.RemoveAll(p => string.Equals(p, path, StringComparison.OrdinalIgnoreCase));
					this.items.Insert(0, path);
					if (this.items.Count > MaxCount)
						this.items.RemoveAt(this.items.Count - 1);
				}
			}
		}
	}
}
