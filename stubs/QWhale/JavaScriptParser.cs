// Stand-in for the QWhale.Syntax JavaScript lexer of the newer parser set (third-party QWhale
// syntax library, not available here): the same scanner as JsParser.
namespace QWhale.Syntax.Parsers
{
	public class JavaScriptParser : JsParser
	{
	}
}
