namespace Devart.Shell
{
	/// <summary>
	/// How changed lines are compared inside: None compares whole lines only,
	/// CaseSensitiveAndPunctuationIgnored by words, the others by symbols (Pascal keeps compound
	/// tokens whole).
	/// </summary>
	public enum SymbolComparisonType
	{
		None = 0,
		CaseSensitive,
		CaseSensitiveAndPunctuationIgnored,
		Pascal,
		All,
		Comments,
		Meaningful
	}
}
