namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// The kind of a lexer token. Ignored tokens (spaces or comments the options ask to skip)
	/// take no part in the comparison.
	/// </summary>
	public enum LexemType
	{
		Other = 0,
		Ignored,
		Symbol,
		Identifiers,
		Compound,
		Number,
		String,
		Comment,
		CompilerDirective,
		MetaData
	}
}
