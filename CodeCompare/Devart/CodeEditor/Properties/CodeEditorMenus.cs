namespace Devart.CodeEditor.Properties
{
	/// <summary>
	/// IDs of the Code Editor's menus.
	/// </summary>
	internal static class CodeEditorMenus
	{
		public const string EditAdvanced = "CodeEditor.EditAdvanced";
	}
}
