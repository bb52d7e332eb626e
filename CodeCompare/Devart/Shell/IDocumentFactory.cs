/*
 * Declares document creation from a moniker. Both CreateDocument overloads take the view by ref,
 * so a factory can change the view the caller ends up with. IsDocumentViewSupported checks a
 * moniker and view pair without creating anything.
 */
using System.Text;

namespace Devart.Shell
{
	/// <summary>Creates documents for the files it knows.</summary>
	public interface IDocumentFactory
	{
		IDocument CreateDocument(string moniker, ref string view, bool createNew, Encoding encoding, IHierarchy hierarchy, INode node);

		IDocument CreateDocument(string moniker, ref string view, bool createNew, Encoding encoding, IHierarchy hierarchy, INode node, bool isCollection);

		bool IsDocumentViewSupported(string moniker, string view);
	}
}
