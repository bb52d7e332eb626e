namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// A language lexer walked token by token. Options must be set before the first token is
	/// read; Token is the normalized text of the current token.
	/// </summary>
	public interface IWrappedParser
	{
		ILexicalParserOptions Options { get; set; }

		LexemType TokenType { get; }

		string Token { get; }

		int Line { get; }

		bool IsCompoundToken { get; }

		bool NextToken();
	}
}
