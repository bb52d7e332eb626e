/*
 * Maps QWhale lexer token kinds to the comparer's LexemType and applies the comparison options.
 * With CodeLexicalParserOptions, whitespace and comments can become Ignored, and Pascal comparison
 * marks symbols, identifiers and reserved words as compound. Other option types skip these rules.
 * The JavaScript and VB wrappers call all three methods for each token.
 */
using System;
using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.TextCompare;

static class TokenClassifier
{
    public static LexemType ToLexemType(ILexicalParserOptions options, QWhale.Syntax.Lexer.LexToken lt, string str)
    {
        if (options is CodeLexicalParserOptions)
        {
            CodeLexicalParserOptions copt = options as CodeLexicalParserOptions;
            // A whitespace-styled token holding any char other than whitespace or NUL is treated
            // as String. Example: " x" is neither ignored nor mapped to Other.
            if (lt == QWhale.Syntax.Lexer.LexToken.WhiteSpace)
                foreach (char ch in str)
                    if (!Char.IsWhiteSpace(ch) && ch != (char)0)
                    {
                        lt = QWhale.Syntax.Lexer.LexToken.String;
                        break;
                    }
            if (copt.IgnoreSpaces && lt == QWhale.Syntax.Lexer.LexToken.WhiteSpace)
                return LexemType.Ignored;
            if (copt.IgnoreComments)
            {
                if (lt == QWhale.Syntax.Lexer.LexToken.Comment || lt == QWhale.Syntax.Lexer.LexToken.XmlComment)
                    return LexemType.Ignored;
            }
        }
        switch (lt)
        {
            case QWhale.Syntax.Lexer.LexToken.Symbol:
                return LexemType.Symbol;
            case QWhale.Syntax.Lexer.LexToken.Identifier:
                return LexemType.Identifiers;
            // Reserved words become Compound.
            case QWhale.Syntax.Lexer.LexToken.Resword:
                return LexemType.Compound;
            case QWhale.Syntax.Lexer.LexToken.Number:
                return LexemType.Number;
            case QWhale.Syntax.Lexer.LexToken.Comment:
            case QWhale.Syntax.Lexer.LexToken.XmlComment:
                return LexemType.Comment;
            case QWhale.Syntax.Lexer.LexToken.String:
                return LexemType.String;
            // Whitespace that isn't ignored maps to Other.
            case QWhale.Syntax.Lexer.LexToken.WhiteSpace:
                return LexemType.Other;
            default:
                return LexemType.Other;
        }
    }

    /// <summary>
    /// The result depends only on options.IgnoreCase, so options must not be null; example: "Foo"
    /// becomes "foo".
    /// </summary>
    public static string NormalizeToken(ILexicalParserOptions options, bool lineComment, string str, LexemType type)
    {
        if (options.IgnoreCase)
            return str.ToLowerInvariant();
        else
            return str;
    }

    public static bool IsCompoundToken(ILexicalParserOptions options, LexemType type)
    {
        // Options of any other type never produce compound tokens.
        if (!(options is CodeLexicalParserOptions))
            return false;
        CodeLexicalParserOptions options_ = options as CodeLexicalParserOptions;
        if (options_.SymbolComparison == SymbolComparisonType.Pascal && (type == LexemType.Symbol || type == LexemType.Identifiers || type == LexemType.Compound))
            return true;
        return false;
    }
}
