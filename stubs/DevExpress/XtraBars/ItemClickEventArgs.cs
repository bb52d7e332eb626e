// Stands in for DevExpress WinForms toolbars (DevExpress.XtraBars), not available here.
using System;

namespace DevExpress.XtraBars
{
	public class ItemClickEventArgs : EventArgs
	{
		public ItemClickEventArgs(BarItem item)
		{
			this.Item = item;
		}

		public BarItem Item { get; private set; }
	}
}
