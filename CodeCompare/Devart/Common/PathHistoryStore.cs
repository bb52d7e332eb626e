using System;
using System.Collections.Generic;
using System.IO;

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
		private static string storeFolder;

		/// <summary>
		/// From now on each history is kept in a file of the folder: read when first asked for,
		/// written when a path is added.
		/// </summary>
		public static void InitalizeStore(string folder)
		{
			lock (files)
			{
				storeFolder = folder;
				files.Clear();
			}
		}

		public static PathHistory GetFiles(int index)
		{
			lock (files)
			{
				PathHistory history;
				if (!files.TryGetValue(index, out history))
				{
					history = new PathHistory(storeFolder != null ? Path.Combine(storeFolder, "PathHistory" + index + ".txt") : null);
					files.Add(index, history);
				}
				return history;
			}
		}

		public sealed class PathHistory
		{
			private readonly List<string> items = new List<string>();
			private readonly string file;

			public PathHistory(string file)
			{
				this.file = file;
				if (file != null && File.Exists(file))
					this.items.AddRange(File.ReadAllLines(file));
			}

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
					if (this.file != null)
					{
						Directory.CreateDirectory(Path.GetDirectoryName(this.file));
						File.WriteAllLines(this.file, this.items);
					}
				}
			}
		}
	}
}
