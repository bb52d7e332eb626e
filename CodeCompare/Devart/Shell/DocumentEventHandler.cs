/*
 * Handler signature for events that carry only the affected document.
 */
namespace Devart.Shell
{
	public delegate void DocumentEventHandler(IDocument document);
}
