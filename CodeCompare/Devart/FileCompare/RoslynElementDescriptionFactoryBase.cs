using Microsoft.CodeAnalysis;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>
	/// Turns Roslyn syntax nodes into element descriptions for the C# and Visual Basic structure
	/// parsers.
	/// </summary>
	public abstract class RoslynElementDescriptionFactoryBase
	{
		/// <summary>
		/// The description of a node, or null for a node that is no element; scope gets its lines
		/// and addChildren whether its child nodes are elements too.
		/// </summary>
		public abstract ElementDescriptionBase CreateElementDescription(SyntaxNode parserNode, out BlockScope scope, out bool addChildren);

		public abstract bool IsFieldDeclaration(SyntaxNode node);

		/// <summary>One entry per variable a field declaration declares.</summary>
		public abstract FieldVariableInfo[] GetFieldVariablesInfo(SyntaxNode fieldParserNode);

		/// <summary>The lines a node spans: from its first line to one past its last.</summary>
		protected BlockScope GetBlockScope(SyntaxNode node)
		{
			FileLinePositionSpan span = node.GetLocation().GetLineSpan();
			return new BlockScope(span.StartLinePosition.Line, span.EndLinePosition.Line + 1);
		}
	}
}
