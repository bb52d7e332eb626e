namespace Devart.Shell.Studio
{
	/// <summary>Names the studio gives to editors of texts with no file of their own.</summary>
	public static class StudioLexAuAsmEditors
	{
		/// <summary>Start of the generated extension of a new text; {0} is the language name.</summary>
		public const string AutoName = ".{0}";
	}
}
