namespace Devart.Shell.TextCompare
{
	/// <summary>The options the engine hands to a lexer before it reads the tokens of a text.</summary>
	public class CodeLexicalParserOptions : ILexicalParserOptions
	{
		private bool ignoreCase;
		private bool ignoreSpaces;
		private bool ignoreComments;
		private SymbolComparisonType symbolComparison;

		public bool IgnoreCase
		{
			get { return this.ignoreCase; }
			set { this.ignoreCase = value; }
		}

		public bool IgnoreSpaces
		{
			get { return this.ignoreSpaces; }
			set { this.ignoreSpaces = value; }
		}

		public bool IgnoreComments
		{
			get { return this.ignoreComments; }
			set { this.ignoreComments = value; }
		}

		public SymbolComparisonType SymbolComparison
		{
			get { return this.symbolComparison; }
			set { this.symbolComparison = value; }
		}
	}
}
