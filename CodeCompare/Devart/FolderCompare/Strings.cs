/*
 * Serves the folder comparison's captions, descriptions, tooltips and messages from an embedded
 * resource set. Every property goes through the ResourceManager getter, which builds the manager
 * on its first use. Each property also passes the shared Culture, so all texts follow one language
 * setting. Nothing is cached here apart from the manager itself; each read is a fresh lookup.
 */
using System.Globalization;
using System.Resources;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Captions, descriptions and messages of the folder comparison actions.
	/// </summary>
	internal static class Strings
	{
		/// <summary>
		/// Set only inside the ResourceManager getter; reading the field directly could give null
		/// before the first lookup.
		/// </summary>
		private static ResourceManager resourceManager;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceManager == null)
				{
					// The base name ties this class to its resources in this assembly; if it does
					// not match, the first GetString throws MissingManifestResourceException.
					resourceManager = new ResourceManager("Devart.FolderCompare.Strings", typeof(Strings).Assembly);
				}
				return resourceManager;
			}
		}

		/// <summary>
		/// Shared by all properties below; null means the current thread's UI culture, and a
		/// culture missing an entry falls back to the neutral resources.
		/// </summary>
		internal static CultureInfo Culture { get; set; }

		internal static string Caption_Options
		{
			get { return ResourceManager.GetString("Caption_Options", Culture); }
		}

		internal static string CompareCaptionCompareFiles
		{
			get { return ResourceManager.GetString("CompareCaptionCompareFiles", Culture); }
		}

		internal static string CompareCaptionCompareFolders
		{
			get { return ResourceManager.GetString("CompareCaptionCompareFolders", Culture); }
		}

		internal static string CompareDescription
		{
			get { return ResourceManager.GetString("CompareDescription", Culture); }
		}

		/// <summary>
		/// ConfirmDeleteMany and ConfirmDeleteOne are separate entries; which one is shown is left
		/// to the caller.
		/// </summary>
		internal static string ConfirmDeleteMany
		{
			get { return ResourceManager.GetString("ConfirmDeleteMany", Culture); }
		}

		internal static string ConfirmDeleteOne
		{
			get { return ResourceManager.GetString("ConfirmDeleteOne", Culture); }
		}

		internal static string CopyPathCaption
		{
			get { return ResourceManager.GetString("CopyPathCaption", Culture); }
		}

		internal static string CopyPathDescription
		{
			get { return ResourceManager.GetString("CopyPathDescription", Culture); }
		}

		internal static string CopyToFolderCaption
		{
			get { return ResourceManager.GetString("CopyToFolderCaption", Culture); }
		}

		internal static string CopyToFolderDescription
		{
			get { return ResourceManager.GetString("CopyToFolderDescription", Culture); }
		}

		internal static string CopyToLeftPanelCaption
		{
			get { return ResourceManager.GetString("CopyToLeftPanelCaption", Culture); }
		}

		internal static string CopyToRightPanelCaption
		{
			get { return ResourceManager.GetString("CopyToRightPanelCaption", Culture); }
		}

		internal static string CreateFolderCaption
		{
			get { return ResourceManager.GetString("CreateFolderCaption", Culture); }
		}

		internal static string CreateFolderDescription
		{
			get { return ResourceManager.GetString("CreateFolderDescription", Culture); }
		}

		internal static string DeleteCaption
		{
			get { return ResourceManager.GetString("DeleteCaption", Culture); }
		}

		internal static string DeleteDescription
		{
			get { return ResourceManager.GetString("DeleteDescription", Culture); }
		}

		internal static string DialogTitle_ShowOptions
		{
			get { return ResourceManager.GetString("DialogTitle_ShowOptions", Culture); }
		}

		/// <summary>
		/// A key found in no culture gives null rather than an exception, so code that formats or
		/// shows these texts receives null for a missing entry.
		/// </summary>
		internal static string ErrorExecutingComparisonProcess
		{
			get { return ResourceManager.GetString("ErrorExecutingComparisonProcess", Culture); }
		}

		internal static string ErrorWhileStartingFileComparer
		{
			get { return ResourceManager.GetString("ErrorWhileStartingFileComparer", Culture); }
		}

		internal static string ExpandAllCaption
		{
			get { return ResourceManager.GetString("ExpandAllCaption", Culture); }
		}

		internal static string ExpandAllDescription
		{
			get { return ResourceManager.GetString("ExpandAllDescription", Culture); }
		}

		internal static string MsgFolderAlreadyOpened
		{
			get { return ResourceManager.GetString("MsgFolderAlreadyOpened", Culture); }
		}

		internal static string NewFolderName
		{
			get { return ResourceManager.GetString("NewFolderName", Culture); }
		}

		/// <summary>
		/// The key is looked up exactly as written and the lookup is case-sensitive, so renaming an
		/// entry in the resources requires the same change here.
		/// </summary>
		internal static string NodeRef
		{
			get { return ResourceManager.GetString("NodeRef", Culture); }
		}

		internal static string TitleLeft
		{
			get { return ResourceManager.GetString("TitleLeft", Culture); }
		}

		internal static string TitleRight
		{
			get { return ResourceManager.GetString("TitleRight", Culture); }
		}

		internal static string ToolTip_ShowOptionsDialog
		{
			get { return ResourceManager.GetString("ToolTip_ShowOptionsDialog", Culture); }
		}

		internal static string ToolTip_ShowSizesColumn
		{
			get { return ResourceManager.GetString("ToolTip_ShowSizesColumn", Culture); }
		}

		/// <summary>
		/// Adding a text takes a new entry in the resources and a getter here with the identical
		/// key string.
		/// </summary>
		internal static string ToolTip_SwapFolders
		{
			get { return ResourceManager.GetString("ToolTip_SwapFolders", Culture); }
		}
	}
}
