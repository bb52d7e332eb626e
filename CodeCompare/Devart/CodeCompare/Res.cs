namespace Devart.CodeCompare
{
	/// <summary>
	/// Identifiers of the application's commands.
	/// </summary>
	internal static class Res
	{
		internal static class Command
		{
			/// <summary>
			/// Application-wide shortcut commands that a document may take over or turn off.
			/// </summary>
			public const string PreviousFolderDifference = "PreviousFolderDifference";

			public const string NextFolderDifference = "NextFolderDifference";

			public const string Refresh = "Refresh";
		}
	}
}
