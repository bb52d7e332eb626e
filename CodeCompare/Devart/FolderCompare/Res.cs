/*
 * Looks up the folder comparison's texts by key in this assembly's embedded resources. It also
 * gathers, as constants, the command IDs that the folder comparison binds its actions to. Each of
 * those constants is taken from CodeCompareIDs.
 */
using System.Resources;
using Devart.CodeCompare;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Texts of the folder comparison looked up by their dotted resource key.
	/// </summary>
	internal static class Res
	{
		/// <summary>
		/// Created once, when the type is first used. The base name must match the full name of the
		/// embedded resource in this assembly, or lookups throw MissingManifestResourceException.
		/// </summary>
		private static readonly ResourceManager resourceManager = new ResourceManager("Devart.FolderCompare.Res", typeof(Res).Assembly);

		/// <summary>
		/// Looks the key up in the current UI culture, falling back to the neutral resources.
		/// Returns null when no set holds the key, so callers must handle null.
		/// </summary>
		public static string GetString(string key)
		{
			return resourceManager.GetString(key);
		}

		/// <summary>
		/// Commands the folder comparison binds its actions to.
		/// </summary>
		internal static class Command
		{
			/// <summary>
			/// Each constant is copied into the code that uses it at compile time. A change to a
			/// CodeCompareIDs value reaches that code only when it is recompiled.
			/// </summary>
			internal static class Names
			{
				public const string CopyToLeft = CodeCompareIDs.CopyToLeftCmd;
				public const string CopyToRight = CodeCompareIDs.CopyToRightCmd;
				/// <summary>
				/// The MergeAll names point at the CopyAll IDs. Search by the ID when tracing one
				/// of these commands.
				/// </summary>
				public const string MergeAllToLeft = CodeCompareIDs.CopyAllToLeftCmd;
				public const string MergeAllToRight = CodeCompareIDs.CopyAllToRightCmd;
				public const string SelectAdded = CodeCompareIDs.SelectAddedCmd;
				public const string SelectRemoved = CodeCompareIDs.SelectRemovedCmd;
				public const string SelectModified = CodeCompareIDs.SelectModifiedCmd;
				public const string InvertSelection = CodeCompareIDs.InvertSelectionCmd;
				public const string Swap = CodeCompareIDs.SwapLeftRightCmd;
				public const string CopyPath = CodeCompareIDs.CopyPathCmd;
				public const string Delete = CodeCompareIDs.DeleteCmd;
				public const string OpenInExplorer = CodeCompareIDs.OpenInExplorerCmd;
				public const string SelectAll = CodeCompareIDs.SelectAllCmd;
				public const string RefreshSelected = CodeCompareIDs.RefreshSelectedCmd;
				public const string Refresh = CodeCompareIDs.StartRefreshCmd;
				public const string Rename = CodeCompareIDs.RenameCmd;
				public const string CreateSubFolder = CodeCompareIDs.CreateFolderCmd;
				public const string ActivateFirstAction = CodeCompareIDs.ActivateFirstCmd;
				public const string ActivateSecondAction = CodeCompareIDs.ActivateSecondCmd;
				public const string ActivateFirstPathAction = CodeCompareIDs.ActivateFirstPathCmd;
				public const string ActivateSecondPathAction = CodeCompareIDs.ActivateSecondPathCmd;
				public const string ExpandAll = CodeCompareIDs.ExpandAllCmd;
				public const string CollapseAll = CodeCompareIDs.CollapseAllCmd;
				public const string NextNode = CodeCompareIDs.FCNextChangeCmd;
				public const string PrevNode = CodeCompareIDs.FCPreviousChangeCmd;
				public const string HideIdenticalFiles = CodeCompareIDs.HideIdenticalFilesCmd;
				/// <summary>
				/// This name differs from its ID name, which is HideIdenticalFoldersCmd.
				/// </summary>
				public const string HideEmptyFolders = CodeCompareIDs.HideIdenticalFoldersCmd;
				public const string ShowDateColumn = CodeCompareIDs.ShowDateColumnCmd;
				public const string ShowSizeColumn = CodeCompareIDs.ShowSizeColumnCmd;
				public const string CopyToFolder = CodeCompareIDs.CopyToFolderCmd;
				public const string ShowNameColumn = CodeCompareIDs.ShowNameColumnCmd;
				public const string OpenFirstFolder = CodeCompareIDs.OpenFirstFolderCmd;
				public const string OpenSecondFolder = CodeCompareIDs.OpenSecondFolderCmd;

				/// <summary>
				/// Group of the application-wide shortcut commands.
				/// </summary>
				public const string GlobalShortcut = "GlobalShortcut";
			}
		}
	}
}
