using System.Windows.Forms;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// A menu entry with a fixed state that calls a handler; a null handler makes it inert.
	/// </summary>
	public class CustomActionContextMenuItemInfo : ContextMenuItemInfo
	{
		public CustomActionContextMenuItemInfo(string caption, bool enabled, bool isChecked, MethodInvoker handler)
		{
			Caption = caption;
			Enabled = enabled;
			Checked = isChecked;
			Handler = handler;
		}

		public string Caption { get; private set; }

		public bool Enabled { get; private set; }

		public bool Checked { get; private set; }

		public MethodInvoker Handler { get; private set; }
	}
}
