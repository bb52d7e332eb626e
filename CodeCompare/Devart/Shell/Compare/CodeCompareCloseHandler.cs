/*
 * Handler signature taking the sender and a CodeCompareCloseEventArgs.
 */
namespace Devart.Shell.Compare
{
	public delegate void CodeCompareCloseHandler(object sender, CodeCompareCloseEventArgs args);
}
