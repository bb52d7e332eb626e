/*
 * Handler may change save options and moniker, or set cancel, by ref.
 */
namespace Devart.Shell
{
	public delegate void DocumentSavingEventHandler(IDocument document, ref SaveOptions options, ref string moniker, ref bool cancel);
}
