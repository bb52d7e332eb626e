/*
 * Delegate for handlers told that comparison options changed, and in which category.
 */
namespace Devart.Shell.Compare
{
	public delegate void CompareOptionsChangeEventHandler(object sender, CompareOptionsChangeEventArgs e);
}
