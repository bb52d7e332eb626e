// Stand-in for the QWhale.Syntax syntax tree (third-party QWhale syntax library, not available
// here).
namespace QWhale.Syntax
{
	public interface ISyntaxTree
	{
		ISyntaxNode Root { get; }
	}
}
