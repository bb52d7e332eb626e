using Devart.Common.IoC;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// A menu entry that runs an action; its state (enabled, visible, checked) is read from the
	/// action when the menu opens.
	/// </summary>
	public class ActionContextMenuItemInfo : ContextMenuItemInfo
	{
		public ActionContextMenuItemInfo(string caption, int imageIndex, IAction action)
		{
			Caption = caption;
			ImageIndex = imageIndex;
			Action = action;
		}

		public string Caption { get; private set; }

		public int ImageIndex { get; private set; }

		public IAction Action { get; private set; }
	}
}
