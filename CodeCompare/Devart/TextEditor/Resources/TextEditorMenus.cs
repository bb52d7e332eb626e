namespace Devart.TextEditor.Resources
{
	/// <summary>IDs of the text editor's menus.</summary>
	public static class TextEditorMenus
	{
		public const string Edit = Devart.Shell.StandardIDs.EditMenuBarID;
	}
}
