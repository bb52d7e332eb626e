/*
 * Looks up three strings by key from the embedded resource set named in the ResourceManager
 * getter. That manager is created on first use and reused afterwards, and each property reads its
 * entry afresh for Culture.
 */
using System.Globalization;
using System.Resources;

namespace Devart.FolderCompare.Resources
{
	/// <summary>
	/// Where the external file comparer is installed: registry key, value and program name.
	/// </summary>
	internal static class FolderCompareResources
	{
		private static ResourceManager resourceManager;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceManager == null)
				{
					resourceManager = new ResourceManager("Devart.FolderCompare.Resources.FolderCompareResources", typeof(FolderCompareResources).Assembly);
				}
				return resourceManager;
			}
		}

		/// <summary>
		/// Left null, GetString uses the current thread's UI culture.
		/// </summary>
		internal static CultureInfo Culture { get; set; }

		internal static string CodeCompareKeyName
		{
			get { return ResourceManager.GetString("CodeCompareKeyName", Culture); }
		}

		internal static string CodeCompareRegInstFolderEntryName
		{
			get { return ResourceManager.GetString("CodeCompareRegInstFolderEntryName", Culture); }
		}

		internal static string CodeComparerClientExe
		{
			get { return ResourceManager.GetString("CodeComparerClientExe", Culture); }
		}
	}
}
