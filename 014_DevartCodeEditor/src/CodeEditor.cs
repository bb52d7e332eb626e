namespace Devart.CodeEditor
{
	/// <summary>
	/// The code editor shown by a code document.
	/// </summary>
	public class CodeEditor
	{
		private readonly Devart.Shell.ISyntaxEditor editor;

		public CodeEditor(Devart.Shell.ISyntaxEditor editor)
		{
			this.editor = editor;
		}

		/// <summary>The editor control (a CustomSyntaxEdit).</summary>
		public object DragDropTarget
		{
			get { return this.editor.DragDropTarget; }
		}

		public System.Drawing.Rectangle Selection
		{
			get { return this.editor.Selection; }
			set { this.editor.Selection = value; }
		}

		public int GetLineLength(int lineIndex)
		{
			return this.editor.GetLineLength(lineIndex);
		}

		public void ResetSelection()
		{
			this.editor.ResetSelection();
		}

		/// <summary>
		/// ID of the editor's context menu group.
		/// </summary>
		public const string MenuGroup = "CodeEditor.MenuGroup";
	}
}
