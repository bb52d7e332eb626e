using Devart.Shell.TextEditor;

namespace Devart.Shell.Studio
{
	/// <summary>The shell's code editor: the pane editor control with a language.</summary>
	public class SyntaxTextEditor : PaneTextEditor, ISyntaxEditor
	{
		public LanguageTypes LanguageType { get; set; }
	}
}
