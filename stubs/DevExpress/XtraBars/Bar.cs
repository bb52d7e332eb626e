// Stands in for DevExpress WinForms toolbars (DevExpress.XtraBars), not available here.
using System.Collections.Generic;

namespace DevExpress.XtraBars
{
	public class Bar
	{
		public Bar()
		{
			this.LinksPersistInfo = new List<LinkPersistInfo>();
			this.OptionsBar = new BarOptions();
		}

		public string BarName { get; set; }

		public BarCanDockStyle CanDockStyle { get; set; }

		public int DockCol { get; set; }

		public int DockRow { get; set; }

		public BarDockStyle DockStyle { get; set; }

		public List<LinkPersistInfo> LinksPersistInfo { get; private set; }

		public BarOptions OptionsBar { get; private set; }

		public bool Visible { get; set; }
	}
}
