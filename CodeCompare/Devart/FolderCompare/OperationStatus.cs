/*
 * Answer codes OK, No and Cancel, the type returned by OpenFile's error handler.
 */
namespace Devart.FolderCompare
{
	public enum OperationStatus
	{
		OK = 0,
		No = 1,
		Cancel = 2
	}
}
