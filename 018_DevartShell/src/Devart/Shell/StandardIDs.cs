namespace Devart.Shell
{
	/// <summary>IDs of the command bars the shell creates itself.</summary>
	public static class StandardIDs
	{
		public const string MenuBarID = "MenuBar";
		public const string FileMenuBarID = "FileMenu";
		public const string EditMenuBarID = "EditMenu";
		public const string ViewMenuBarID = "ViewMenu";
		public const string HelpMenuBarID = "HelpMenu";
	}
}
