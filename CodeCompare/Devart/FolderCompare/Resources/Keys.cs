/*
 * Reads the folder tree's column field names and captions from an embedded resource set by key,
 * using one lazily created manager and an optional Culture.
 */
using System.Globalization;
using System.Resources;

namespace Devart.FolderCompare.Resources
{
	/// <summary>
	/// Column field names and captions of the folder tree.
	/// </summary>
	internal static class Keys
	{
		private static ResourceManager resourceManager;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceManager == null)
				{
					// Created on the first ResourceManager read; every later property read reuses
					// it.
					resourceManager = new ResourceManager("Devart.FolderCompare.Resources.Keys", typeof(Keys).Assembly);
				}
				return resourceManager;
			}
		}

		/// <summary>
		/// Null means the current UI culture; set it before reading to pick another language.
		/// </summary>
		internal static CultureInfo Culture { get; set; }

		/// <summary>
		/// Each getter repeats the lookup on every call, so a Culture change shows at the next
		/// read.
		/// </summary>
		internal static string optionsDefaultModifiedDate
		{
			get { return ResourceManager.GetString("optionsDefaultModifiedDate", Culture); }
		}

		internal static string optionsDefaultName
		{
			get { return ResourceManager.GetString("optionsDefaultName", Culture); }
		}

		internal static string optionsDefaultSize
		{
			get { return ResourceManager.GetString("optionsDefaultSize", Culture); }
		}

		internal static string optionsHideIdenticalFiles
		{
			get { return ResourceManager.GetString("optionsHideIdenticalFiles", Culture); }
		}

		internal static string optionsModifiedDate
		{
			get { return ResourceManager.GetString("optionsModifiedDate", Culture); }
		}

		internal static string optionsName
		{
			get { return ResourceManager.GetString("optionsName", Culture); }
		}

		internal static string optionsSize
		{
			get { return ResourceManager.GetString("optionsSize", Culture); }
		}
	}
}
