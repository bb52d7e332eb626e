/*
 * Display state of a merge button: disabled, normal or pressed.
 */
namespace Devart.FolderCompare
{
	public enum MergeButtonState
	{
		Disabled = 0,
		Normal = 1,
		Pressed = 2
	}
}
