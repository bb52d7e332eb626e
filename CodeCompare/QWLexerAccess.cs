/*
 * Adapts the QWhale C# and JavaScript parsers to IWrappedParser, which reads the current token's
 * type, normalized text, line and compound flag after each NextToken step. Both classes pass the
 * Options value set through the interface straight to TokenClassifier, so it should be set before
 * tokens are read. Only the C# class reclassifies region directives.
 */
using System;
using QWhale.Syntax;
using QWhale.Syntax.Parsers;
using Devart.Shell.TextCompare;
using QWhale.Syntax.Lexer;

/// <summary>
/// ILexicalParser implementation based on QWhale.Syntax.
/// </summary>
internal sealed class CsWrappedParser : CsParser, IWrappedParser {
  #region IParser Members

  private ILexicalParserOptions _options;
  
  LexemType IWrappedParser.TokenType {
    get {
      // Because && binds tighter than ||, "#region" becomes MetaData only when it is classified as
      // a compiler directive, while "#endregion" becomes MetaData whatever its type.
      LexemType t = TokenClassifier.ToLexemType(((IWrappedParser)this).Options, (LexToken)this.GetLexerStyle(this.Token), this.TokenString);
      if(t == LexemType.CompilerDirective && this.TokenString.ToLowerInvariant() == "#region" 
        || this.TokenString.ToLower() == "#endregion")
        return LexemType.MetaData;
      else return t;
    }
  }

  string IWrappedParser.Token {
    get {
      // Reads the interface TokenType, so in the C# class region lines are normalized as MetaData.
      return TokenClassifier.NormalizeToken(((IWrappedParser)this).Options, true, this.TokenString, ((IWrappedParser)this).TokenType);
    }
  }

  int IWrappedParser.Line {
    get { return this.CurrentPosition.Y; }
  }

  bool IWrappedParser.IsCompoundToken {
    get {
      return TokenClassifier.IsCompoundToken(((IWrappedParser)this).Options, ((IWrappedParser)this).TokenType);
    }
  }


  ILexicalParserOptions IWrappedParser.Options {
    get
    {
      return _options;
    }
    set
    {
      _options = value;
    }
  }

  bool IWrappedParser.NextToken() {
    // The base returns -1 at the end of the text, which maps to false.
    return NextToken() != -1;
  }


  #endregion
}

/// <summary>
/// Same adapter for JavaScript, with no token reclassification.
/// </summary>
internal sealed class JsWrappedParser : JsParser, IWrappedParser {
  #region IParser Members

  private ILexicalParserOptions _options;
  
  LexemType IWrappedParser.TokenType {
    get {
      return TokenClassifier.ToLexemType(((IWrappedParser)this).Options, (LexToken)this.GetLexerStyle(this.Token), this.TokenString);
    }
  }

  string IWrappedParser.Token {
    get {
      return TokenClassifier.NormalizeToken(((IWrappedParser)this).Options, true, this.TokenString, ((IWrappedParser)this).TokenType);
    }
  }

  int IWrappedParser.Line {
    get { return this.CurrentPosition.Y; }
  }

  bool IWrappedParser.IsCompoundToken {
    get {
      return TokenClassifier.IsCompoundToken(((IWrappedParser)this).Options, ((IWrappedParser)this).TokenType);
    }
  }


  ILexicalParserOptions IWrappedParser.Options {
    get
    {
      return _options;
    }
    set
    {
      _options = value;
    }
  }

  bool IWrappedParser.NextToken() {
    return NextToken() != -1;
  }


  #endregion
}
