// Stands in for DevExpress WinForms toolbars (DevExpress.XtraBars), not available here.
using System.ComponentModel;
using DevExpress.LookAndFeel;

namespace DevExpress.XtraBars
{
	public class BarAndDockingController : Component, ISupportInitialize
	{
		public BarAndDockingController(IContainer container)
		{
			if (container != null)
				container.Add(this);
			this.PropertiesBar = new BarManagerProperties();
			this.LookAndFeel = new UserLookAndFeel();
		}

		public BarManagerProperties PropertiesBar { get; private set; }

		public string PaintStyleName { get; set; }

		public UserLookAndFeel LookAndFeel { get; private set; }

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}
}
