// Stand-in for the QWhale.Syntax lexer base (third-party QWhale syntax library, not available
// here): a small hand-written scanner for C-like and Basic-like text that reports one token at a
// time with its kind and position.
using System.Collections.Generic;
using System.Drawing;
using QWhale.Syntax.Lexer;

namespace QWhale.Syntax.Parsers
{
	public abstract class LexParser
	{
		private string text = string.Empty;
		private int pos;
		private int line;
		private int lineStart;
		private int token = -1;
		private string tokenString = string.Empty;
		private Point tokenPosition;

		protected abstract bool IsLineComment(string text, int pos);

		protected virtual bool HasBlockComments
		{
			get { return true; }
		}

		protected virtual bool IsStringQuote(char ch)
		{
			return ch == '"' || ch == '\'';
		}

		protected abstract ICollection<string> Reswords { get; }

		protected virtual bool CaseSensitive
		{
			get { return true; }
		}

		public void SetText(string value)
		{
			this.text = value ?? string.Empty;
			this.pos = this.line = this.lineStart = 0;
			this.token = -1;
			this.tokenString = string.Empty;
		}

		public int Token
		{
			get { return this.token; }
		}

		public string TokenString
		{
			get { return this.tokenString; }
		}

		/// <summary>
		/// Column (X) and line (Y) where the current token starts.
		/// </summary>
		public Point CurrentPosition
		{
			get { return this.tokenPosition; }
		}

		public int GetLexerStyle(int tokenValue)
		{
			return tokenValue;
		}

		/// <summary>
		/// Moves to the next token and returns its kind, or -1 at the end of the text.
		/// </summary>
		public int NextToken()
		{
			if (this.pos >= this.text.Length)
			{
				this.token = -1;
				this.tokenString = string.Empty;
				return -1;
			}
			int start = this.pos;
			this.tokenPosition = new Point(start - this.lineStart, this.line);
			char ch = this.text[this.pos];
			LexToken kind;
			if (char.IsWhiteSpace(ch))
			{
				while (this.pos < this.text.Length && char.IsWhiteSpace(this.text[this.pos]))
					Advance();
				kind = LexToken.WhiteSpace;
			}
			else if (IsLineComment(this.text, this.pos))
			{
				while (this.pos < this.text.Length && this.text[this.pos] != '\n' && this.text[this.pos] != '\r')
					Advance();
				kind = this.text.Substring(start).StartsWith("///") ? LexToken.XmlComment : LexToken.Comment;
			}
			else if (HasBlockComments && ch == '/' && this.pos + 1 < this.text.Length && this.text[this.pos + 1] == '*')
			{
				int end = this.text.IndexOf("*/", this.pos + 2);
				end = end < 0 ? this.text.Length : end + 2;
				while (this.pos < end)
					Advance();
				kind = LexToken.Comment;
			}
			else if (IsStringQuote(ch))
			{
				Advance();
				while (this.pos < this.text.Length && this.text[this.pos] != ch && this.text[this.pos] != '\n')
				{
					if (this.text[this.pos] == '\\' && this.pos + 1 < this.text.Length)
						Advance();
					Advance();
				}
				if (this.pos < this.text.Length && this.text[this.pos] == ch)
					Advance();
				kind = LexToken.String;
			}
			else if (char.IsDigit(ch))
			{
				while (this.pos < this.text.Length && (char.IsLetterOrDigit(this.text[this.pos]) || this.text[this.pos] == '.'))
					Advance();
				kind = LexToken.Number;
			}
			else if (char.IsLetter(ch) || ch == '_' || ch == '#')
			{
				Advance();
				while (this.pos < this.text.Length && (char.IsLetterOrDigit(this.text[this.pos]) || this.text[this.pos] == '_'))
					Advance();
				string word = this.text.Substring(start, this.pos - start);
				kind = Reswords.Contains(CaseSensitive ? word : word.ToLowerInvariant()) ? LexToken.Resword : LexToken.Identifier;
			}
			else
			{
				Advance();
				kind = LexToken.Symbol;
			}
			this.tokenString = this.text.Substring(start, this.pos - start);
			this.token = (int)kind;
			return this.token;
		}

		private void Advance()
		{
			if (this.text[this.pos] == '\n')
			{
				this.line++;
				this.lineStart = this.pos + 1;
			}
			this.pos++;
		}
	}
}
