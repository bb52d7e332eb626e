/*
 * Adapts the QWhale JavaScript parser to IWrappedParser so the comparison engine reads tokens in
 * its own form. Lexer styles become LexemType through TokenClassifier, token text is lower-cased
 * when the options ignore case, and Line is the parser's current Y position. Token dereferences
 * Options, so Options must be set before Token is read.
 */
using Devart.Shell.TextCompare;
using QWhale.Syntax.Parsers;
using QWhale.Syntax.Lexer;
using Devart.FileCompare;

/// <summary>
/// Преобразует символы и теги парсача в стандартный формат
/// </summary>
sealed class JavaScriptWrappedParser : JavaScriptParser, IWrappedParser
{
    public JavaScriptWrappedParser()
        : base()
    {
    }

    #region IWrappedParser Implementation

    LexemType IWrappedParser.TokenType { get { return TokenClassifier.ToLexemType(((IWrappedParser)this).Options, (LexToken)GetLexerStyle(Token), TokenString); } }
    /// <summary>
    /// Passes true as the lineComment argument, while the VB wrapper passes false.
    /// </summary>
    string IWrappedParser.Token { get { return TokenClassifier.NormalizeToken(((IWrappedParser)this).Options, true, TokenString, ((IWrappedParser)this).TokenType); } }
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
