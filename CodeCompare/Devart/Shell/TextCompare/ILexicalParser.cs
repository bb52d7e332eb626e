using System.Collections.Generic;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// Splits a compared text into tokens. Characters no token covers are compared as they are;
	/// tokens of type Ignored (and comments when the options ignore them) are left out.
	/// </summary>
	public interface ILexicalParser
	{
		IList<Lexem> Parse(string text, ILexicalParserOptions options);
	}
}
