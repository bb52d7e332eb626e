namespace Devart.Shell
{
	/// <summary>Kinds of text editors the shell creates.</summary>
	public enum TextEditorType
	{
		Code
	}
}
