using Devart.Common;

namespace Devart.Shell.Utils
{
	/// <summary>
	/// Help topics and their display. A topic is opened with the system's handler; a topic that
	/// cannot be opened is only logged.
	/// </summary>
	public static class OnlineDocumentationHelper
	{
		public const string MainHelpPageUrl = "MainHelpPage";
		public const string FileCompareHelpUrl = "FileCompareHelp";
		public const string FolderCompareHelpUrl = "FolderCompareHelp";
		public const string CloseWindowByESCHelpUrl = "CloseWindowByESCHelp";
		public const string CodeComparisonOptionUrl = "CodeComparisonOption";
		public const string DifferenceExplorerHelpUrl = "DifferenceExplorerHelp";
		public const string PreventAppClosingDialogHelpUrl = "PreventAppClosingDialogHelp";
		public const string SynchronizingFoldersHelpUrl = "SynchronizingFoldersHelp";
		public const string TextEditorOptionsUrl = "TextEditorOptions";

		public static void ShowHelp(string topic)
		{
			MiscUtils.OpenLink(topic);
		}
	}
}
