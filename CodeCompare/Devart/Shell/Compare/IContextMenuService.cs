using System.Windows.Forms;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Shows a context menu described by a ContextMenuInfo at a point of a control.
	/// </summary>
	public interface IContextMenuService
	{
		/// <summary>True while a context menu it showed is open.</summary>
		bool IsContextMenuShown { get; }

		void ShowContextMenu(Control owner, ContextMenuInfo menuInfo, int x, int y, IShortcutProvider shortcutProvider);
	}
}
