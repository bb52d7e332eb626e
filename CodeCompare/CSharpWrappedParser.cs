/*
 * Adapts a C-language lexer to IWrappedParser: each token's lexer style and raw text, together
 * with the options set through the interface, go to TokenClassifier, which yields the token type,
 * the normalized text and the compound flag.
 */
using Devart.Shell.TextCompare;
using QWhale.Syntax.Lexer;
using QWhale.Syntax.Parsers;

internal sealed class CSharpWrappedParser : CParser, IWrappedParser
{
	#region Fields
	ILexicalParserOptions options;

	#endregion Fields

	#region Properties
	LexemType IWrappedParser.TokenType
	{
		get { return TokenClassifier.ToLexemType(((IWrappedParser)this).Options, (LexToken)GetLexerStyle(Token), TokenString); }
	}

	string IWrappedParser.Token
	{
		get { return TokenClassifier.NormalizeToken(((IWrappedParser)this).Options, true, TokenString, ((IWrappedParser)this).TokenType); }
	}

	int IWrappedParser.Line
	{
		get { return CurrentPosition.Y; }
	}

	bool IWrappedParser.IsCompoundToken
	{
		get { return TokenClassifier.IsCompoundToken(((IWrappedParser)this).Options, ((IWrappedParser)this).TokenType); }
	}

	ILexicalParserOptions IWrappedParser.Options
	{
		get { return options; }
		set { options = value; }
	}
	#endregion Properties

	#region Methods
	bool IWrappedParser.NextToken()
	{
		// The base returns -1 once no token is left, which is reported here as false.
		return NextToken() != -1;
	}
	#endregion Methods
}
