// Stand-in for the QWhale.Syntax lexer token kinds (third-party QWhale editor/syntax library,
// not available here). Only the kinds 016 reads.
namespace QWhale.Syntax.Lexer
{
	public enum LexToken
	{
		WhiteSpace,
		Identifier,
		Resword,
		Number,
		Symbol,
		String,
		Comment,
		XmlComment,
	}
}
