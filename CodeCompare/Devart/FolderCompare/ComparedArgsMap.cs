/*
 * Holds one process-wide map from moniker strings to ComparedArgs, reached only through Instance.
 * Lookups through this type return an empty ComparedArgs for a missing moniker instead of
 * throwing.
 */
namespace Devart.FolderCompare
{
	using System.Collections.Generic;

	/// <summary>
	/// Map of <see cref="ComparedArgs"/>.
	/// </summary>
	public sealed class ComparedArgsMap : Dictionary<string, ComparedArgs>
	{
		private ComparedArgsMap()
		{
		}

        private static readonly ComparedArgsMap _instance = new ComparedArgsMap();
        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static ComparedArgsMap Instance
        {
            get
            {
                return ComparedArgsMap._instance;
            }
        }

		public ComparedArgs this[string moniker]
		{
			get
			{
				return this.GetArgs(moniker);
			}
		}

		public ComparedArgs GetArgs(string moniker)
		{
			ComparedArgs args;
			if (this.TryGetValue(moniker, out args))
			{
				return args;
			}
			// Each call returns a new empty instance, and that instance is not added to the map.
			return ComparedArgs.Empty;
		}
	}
}
