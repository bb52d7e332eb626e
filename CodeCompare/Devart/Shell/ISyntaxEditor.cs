namespace Devart.Shell
{
	/// <summary>A text editor that knows the language of its text.</summary>
	public interface ISyntaxEditor : ITextEditor
	{
		LanguageTypes LanguageType { get; set; }
	}
}
