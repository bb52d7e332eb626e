/*
 * Delegate that receives an ITextEditor and a flag choosing between the vertical (true) and
 * horizontal scroll direction.
 */
namespace Devart.Shell
{
	public delegate void ScrollChangesEventHandler(ITextEditor editor, bool vertical);
}
