/*
 * Adapts the QWhale VB parser to IWrappedParser. Token types and compound status come from
 * TokenClassifier, Line is the current Y position, and text is lower-cased when case is ignored.
 * Token reads Options.IgnoreCase, so Options must be set before Token is read.
 */
using Devart.Shell.TextCompare;
using QWhale.Syntax.Parsers;
using QWhale.Syntax.Lexer;

/// <summary>
/// Преобразует символы и теги парсача в стандартный формат
/// </summary>
sealed class VbWrappedParser : VbParser, IWrappedParser
{
    public VbWrappedParser()
        : base()
    {
    }

    #region IWrappedParser Implementation

    LexemType IWrappedParser.TokenType { get { return TokenClassifier.ToLexemType(((IWrappedParser)this).Options, (LexToken)GetLexerStyle(Token), TokenString); } }
    /// <summary>
    /// Passes false as the lineComment argument, while the JavaScript wrapper passes true.
    /// </summary>
    string IWrappedParser.Token { get { return TokenClassifier.NormalizeToken(((IWrappedParser)this).Options, false, TokenString, ((IWrappedParser)this).TokenType); } }
    int IWrappedParser.Line { get { return CurrentPosition.Y; } }
    bool IWrappedParser.IsCompoundToken { get { return TokenClassifier.IsCompoundToken(((IWrappedParser)this).Options, ((IWrappedParser)this).TokenType); } }

    private ILexicalParserOptions m_options;
    
    ILexicalParserOptions IWrappedParser.Options
    {
        set
        {
            m_options = value;
        }
        get
        {
            return m_options;
        }
    }

    /// <summary>
    /// Reports false once the base parser's NextToken returns -1.
    /// </summary>
    bool IWrappedParser.NextToken()
    {
        return NextToken() != -1;
    }

    #endregion
}
