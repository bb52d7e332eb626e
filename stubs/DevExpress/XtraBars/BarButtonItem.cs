// Stands in for DevExpress WinForms toolbars (DevExpress.XtraBars), not available here.
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
	public class BarButtonItem : BarItem
	{
		private bool down;

		public BarButtonStyle ButtonStyle { get; set; }

		/// <summary>The pressed state of a check button.</summary>
		public bool Down
		{
			get { return this.down; }
			set { this.down = value; this.Update(); }
		}

		protected override void Update()
		{
			base.Update();
			ToolStripButton button = this.ToolStripItem as ToolStripButton;
			if (button != null)
				button.Checked = this.ButtonStyle == BarButtonStyle.Check && this.down;
		}
	}
}
