// Stand-in for the QWhale.Syntax.CSharp outline parser (third-party QWhale syntax library, not
// available here): the brace-block outline over the C# scanner.
using QWhale.Syntax.Parsers;

namespace QWhale.Syntax.CSharp
{
	public class CsSyntaxParser : SyntaxParser
	{
		public CsSyntaxParser()
			: base(new CsParser())
		{
		}
	}
}
