using System.Collections.Generic;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Hands the arguments of a new file comparison to its document: stored under the document's
	/// moniker before the document opens, taken by its view.
	/// </summary>
	public sealed class ComparedArgsMap
	{
		private static readonly ComparedArgsMap instance = new ComparedArgsMap();
		private readonly Dictionary<string, ComparedArgs> map = new Dictionary<string, ComparedArgs>();

		public static ComparedArgsMap Instance
		{
			get { return instance; }
		}

		/// <summary>The arguments of a moniker, or null when none were stored.</summary>
		public ComparedArgs this[string moniker]
		{
			get
			{
				ComparedArgs args;
				lock (this.map)
					return moniker != null && this.map.TryGetValue(moniker, out args) ? args : null;
			}
			set
			{
				lock (this.map)
					this.map[moniker] = value;
			}
		}

		public void Remove(string moniker)
		{
			lock (this.map)
				if (moniker != null)
					this.map.Remove(moniker);
		}
	}
}
