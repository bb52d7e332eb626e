/*
 * Handler signature for a failed operation; handlers may set e.Handled.
 */
namespace Devart.Shell.Compare
{
	public delegate void OperationFailedHandler(object sender, OperationFailedEventArgs e);
}
