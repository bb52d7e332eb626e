/*
 * Handler receives the document and may set the ref cancel flag.
 */
namespace Devart.Shell
{
	public delegate void DocumentClosingEventHandler(IDocument document, ref bool cancel);
}
