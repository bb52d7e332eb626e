/*
 * Handler for a window's active view changing, given the previous and the current view.
 */
namespace Devart.Shell
{
	public delegate void WindowActiveViewChangedEventHandler(IDocumentWindow window, IDocumentView previous, IDocumentView current);
}
