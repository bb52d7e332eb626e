/*
 * Handler for an event that concerns one window, which is passed in.
 */
namespace Devart.Shell
{
	public delegate void WindowEventHandler(IWindow window);
}
