/*
 * Handler signature for Tab moves; e.Forward tells Tab from Shift+Tab.
 */
namespace Devart.Shell.Compare
{
	public delegate void TabEventHandler(object sender, TabEventArgs e);
}
