// Stands in for DevExpress WinForms toolbars (DevExpress.XtraBars), not available here.
using System.Collections.Generic;

namespace DevExpress.XtraBars
{
	public class BarItemCollection : List<BarItem>
	{
	}
}
