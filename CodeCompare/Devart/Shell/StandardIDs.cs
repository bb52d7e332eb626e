namespace Devart.Shell
{
	/// <summary>IDs of the command bars and commands the shell creates itself.</summary>
	public static class StandardIDs
	{
		public const string MenuBarID = "MenuBar";
		public const string FileMenuBarID = "FileMenu";
		public const string EditMenuBarID = "EditMenu";
		public const string ViewMenuBarID = "ViewMenu";
		public const string HelpMenuBarID = "HelpMenu";

		/// <summary>The group of the shell's own commands.</summary>
		public const string ShellGroup = "Shell";
		public const string HelpCommand = "Help";
		public const string CheckUpdatesCommand = "CheckUpdates";
		public const string SaveCommand = "Save";
		public const string CloseCommand = "Close";
		public const string FindCommand = "Find";
		public const string FindNextCommand = "FindNext";
		public const string OpenCommand = "Open";
		public const string RepairLicenseCommand = "RepairLicense";
	}
}
