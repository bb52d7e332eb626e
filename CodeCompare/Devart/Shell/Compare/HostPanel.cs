using System.Windows.Forms;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// The place of one compare pane: a top strip (path box, warnings) above the editor.
	/// </summary>
	public class HostPanel : Panel
	{
		private readonly Panel topPanel = new Panel();
		private readonly Panel editorPanel = new Panel();

		public HostPanel()
		{
			this.editorPanel.Dock = DockStyle.Fill;
			this.topPanel.Dock = DockStyle.Top;
			this.topPanel.AutoSize = true;
			this.topPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.editorPanel);
			this.Controls.Add(this.topPanel);
		}

		public Panel TopPanel
		{
			get { return this.topPanel; }
		}

		public Panel EditorPanel
		{
			get { return this.editorPanel; }
		}
	}
}
