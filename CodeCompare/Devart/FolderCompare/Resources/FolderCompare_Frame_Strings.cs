/*
 * Looks up the frame's texts by key from an embedded resource set. The manager is built lazily on
 * the first property read and kept in a static field for all later reads. Each property is one
 * GetString call with the same Culture, so changing Culture affects every later read.
 */
using System.Globalization;
using System.Resources;

namespace Devart.FolderCompare.Resources
{
	/// <summary>
	/// Texts of the folder comparison frame: path validation messages and action descriptions.
	/// </summary>
	internal static class FolderCompare_Frame_Strings
	{
		/// <summary>
		/// Null until ResourceManager is first read; it is then assigned once and never replaced.
		/// </summary>
		private static ResourceManager resourceManager;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceManager == null)
				{
					// The base name must equal the manifest name of the embedded resources in this
					// assembly, or GetString fails with MissingManifestResourceException.
					resourceManager = new ResourceManager("Devart.FolderCompare.Resources.FolderCompare_Frame_Strings", typeof(FolderCompare_Frame_Strings).Assembly);
				}
				return resourceManager;
			}
		}

		/// <summary>
		/// Null by default, which makes GetString use the current UI culture; a culture without its
		/// own resources falls back to the neutral ones.
		/// </summary>
		internal static CultureInfo Culture { get; set; }

		internal static string ActivateFirstDescription
		{
			get { return ResourceManager.GetString("ActivateFirstDescription", Culture); }
		}

		internal static string ActivateFirstPathDescription
		{
			get { return ResourceManager.GetString("ActivateFirstPathDescription", Culture); }
		}

		internal static string ActivateSecondDescription
		{
			get { return ResourceManager.GetString("ActivateSecondDescription", Culture); }
		}

		internal static string ActivateSecondPathDescription
		{
			get { return ResourceManager.GetString("ActivateSecondPathDescription", Culture); }
		}

		internal static string BrowseDescription
		{
			get { return ResourceManager.GetString("BrowseDescription", Culture); }
		}

		internal static string CodeCompareCommandLineFormat
		{
			get { return ResourceManager.GetString("CodeCompareCommandLineFormat", Culture); }
		}

		internal static string CodeCompare_Not_Installed_Warning_Message
		{
			get { return ResourceManager.GetString("CodeCompare_Not_Installed_Warning_Message", Culture); }
		}

		internal static string CollapseAllCaption
		{
			get { return ResourceManager.GetString("CollapseAllCaption", Culture); }
		}

		internal static string CollapseAllDescription
		{
			get { return ResourceManager.GetString("CollapseAllDescription", Culture); }
		}

		internal static string FileDoesntExistErrorText
		{
			get { return ResourceManager.GetString("FileDoesntExistErrorText", Culture); }
		}

		internal static string InvalidPathFormat
		{
			get { return ResourceManager.GetString("InvalidPathFormat", Culture); }
		}

		/// <summary>
		/// Each key string must match its resource entry exactly; an entry found in no culture
		/// comes back as null.
		/// </summary>
		internal static string NotValidPathFormat
		{
			get { return ResourceManager.GetString("NotValidPathFormat", Culture); }
		}

		internal static string UnableToSelectFileFormat
		{
			get { return ResourceManager.GetString("UnableToSelectFileFormat", Culture); }
		}
	}
}
