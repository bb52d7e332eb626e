namespace Devart.Shell
{
	/// <summary>Creates the shell's text editors.</summary>
	public interface ITextEditorService
	{
		ITextEditor CreateEditor(TextEditorType type);
	}
}
