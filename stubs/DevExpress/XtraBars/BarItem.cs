// Stands in for DevExpress WinForms toolbars (DevExpress.XtraBars), not available here.
// An item keeps its tool strip item in step with its caption, hint, image and enabled state.
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
	public class BarItem
	{
		private ToolStripItem toolStripItem;
		private string caption;
		private string hint;
		private int imageIndex = -1;
		private bool enabled = true;

		public event ItemClickEventHandler ItemClick;

		public int Id { get; set; }

		public string Name { get; set; }

		public string Caption
		{
			get { return this.caption; }
			set { this.caption = value; this.Update(); }
		}

		public string Hint
		{
			get { return this.hint; }
			set { this.hint = value; this.Update(); }
		}

		public int ImageIndex
		{
			get { return this.imageIndex; }
			set { this.imageIndex = value; this.Update(); }
		}

		public bool Enabled
		{
			get { return this.enabled; }
			set { this.enabled = value; this.Update(); }
		}

		internal ToolStripItem CreateToolStripItem()
		{
			this.toolStripItem = this.CreateItem();
			this.toolStripItem.Click += (s, e) =>
			{
				ItemClickEventHandler handler = this.ItemClick;
				if (handler != null)
					handler(this, new ItemClickEventArgs(this));
			};
			this.Update();
			return this.toolStripItem;
		}

		protected virtual ToolStripItem CreateItem()
		{
			return new ToolStripButton();
		}

		protected virtual void Update()
		{
			if (this.toolStripItem == null)
				return;
			this.toolStripItem.Text = this.caption;
			this.toolStripItem.ToolTipText = this.hint;
			this.toolStripItem.ImageIndex = this.imageIndex;
			this.toolStripItem.DisplayStyle = this.imageIndex >= 0 ? ToolStripItemDisplayStyle.Image : ToolStripItemDisplayStyle.Text;
			this.toolStripItem.Enabled = this.enabled;
		}

		protected ToolStripItem ToolStripItem
		{
			get { return this.toolStripItem; }
		}
	}
}
