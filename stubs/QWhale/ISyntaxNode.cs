// Stand-in for the QWhale.Syntax syntax tree node (third-party QWhale syntax library, not
// available here).
using System.Collections.Generic;
using System.Drawing;

namespace QWhale.Syntax
{
	public interface ISyntaxNode
	{
		/// <summary>Text that heads the node, e.g. "function foo()" or "class A".</summary>
		string Name { get; }

		int ErrorCount { get; }

		int ChildCount { get; }

		IList<ISyntaxNode> ChildList { get; }

		/// <summary>Column (X) and line (Y) where the node starts.</summary>
		Point Position { get; }

		/// <summary>Height is the number of lines after the first one.</summary>
		Size Size { get; }
	}
}
