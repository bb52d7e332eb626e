namespace Devart.CodeEditor
{
	/// <summary>
	/// The code editor shown by a code document.
	/// </summary>
	public class CodeEditor
	{
		/// <summary>
		/// ID of the editor's context menu group.
		/// </summary>
		public const string MenuGroup = "CodeEditor.MenuGroup";
	}
}
