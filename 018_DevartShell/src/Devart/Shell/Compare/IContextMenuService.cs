using System.Windows.Forms;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Shows a context menu described by a ContextMenuInfo at a point of a control.
	/// </summary>
	public interface IContextMenuService
	{
		void ShowContextMenu(Control owner, ContextMenuInfo menuInfo, int x, int y, IShortcutProvider shortcutProvider);
	}
}
