/*
 * Marks a context-menu separator entry and adds nothing to its base.
 */
namespace Devart.Shell.Compare
{
	public class SeparatorContextMenuItemInfo : ContextMenuItemInfo
	{
	}
}
