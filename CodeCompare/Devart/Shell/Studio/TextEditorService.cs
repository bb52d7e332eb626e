namespace Devart.Shell.Studio
{
	/// <summary>Creates code editors (the one kind of editor the shell has).</summary>
	public sealed class TextEditorService : ITextEditorService
	{
		public ITextEditor CreateEditor(TextEditorType type)
		{
			return new SyntaxTextEditor { LanguageType = LanguageTypes.Text };
		}
	}
}
