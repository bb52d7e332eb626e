// Stands in for DevExpress WinForms toolbars (DevExpress.XtraBars), not available here.
// The manager shows each top-docked bar as a WinForms tool strip in the top dock control.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
	public class BarManager : Component, ISupportInitialize
	{
		public BarManager(IContainer container)
		{
			if (container != null)
				container.Add(this);
			this.Bars = new BarCollection();
			this.Items = new BarItemCollection();
			this.DockControls = new List<BarDockControl>();
		}

		public BarCollection Bars { get; private set; }

		public BarItemCollection Items { get; private set; }

		public List<BarDockControl> DockControls { get; private set; }

		public BarAndDockingController Controller { get; set; }

		public Control Form { get; set; }

		public int MaxItemId { get; set; }

		public AnimationType MenuAnimationType { get; set; }

		public ImageList Images { get; set; }

		public bool AllowCustomization { get; set; }

		public bool AllowShowToolbarsPopup { get; set; }

		public bool AllowQuickCustomization { get; set; }

		public void BeginInit()
		{
		}

		public void EndInit()
		{
			BarDockControl top = this.DockControls.Find(d => d.Dock == DockStyle.Top);
			// Added top, bottom, left, right as DevExpress designers do, the first one docks at the top.
			if (top == null && this.DockControls.Count > 0)
			{
				top = this.DockControls[0];
				top.Dock = DockStyle.Top;
			}
			if (top == null)
				return;
			foreach (Bar bar in this.Bars)
			{
				if (bar.DockStyle != BarDockStyle.Top)
					continue;
				ToolStrip strip = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden, ImageList = this.Images, Visible = bar.Visible };
				foreach (LinkPersistInfo link in bar.LinksPersistInfo)
					strip.Items.Add(link.Item.CreateToolStripItem());
				top.Controls.Add(strip);
				top.Height = strip.PreferredSize.Height;
			}
		}
	}
}
