/*
 * Outcome of comparing a node pair: unknown, identical, modified, or present on one side only.
 */
namespace Devart.FolderCompare
{
	public enum ComparisonState
	{
		#region Fields

		Unknown = 0,
		Identical = 1,
		Modified = 2,
		OnlyInSource = 3,
		OnlyInTarget = 4

		#endregion
	}
}
