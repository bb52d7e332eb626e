namespace Devart.Shell.Compare
{
	/// <summary>
	/// One entry of a context menu.
	/// </summary>
	public abstract class ContextMenuItemInfo
	{
	}
}
