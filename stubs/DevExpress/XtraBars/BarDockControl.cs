// Stands in for DevExpress WinForms toolbars (DevExpress.XtraBars), not available here.
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
	public class BarDockControl : Panel
	{
		public BarDockControl()
		{
			this.Height = 0;
		}
	}
}
