/*
 * Puts a text label and an image slot on the given status strip. The text is read from the label
 * and written by SetText.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Shell.Studio
{
	/// <summary>The main window's status bar: a text label and an animation beside it.</summary>
	public sealed class StatusBarService : IStatusBarService
	{
		private readonly ToolStripStatusLabel label;
		private readonly ToolStripStatusLabel animation;

		public StatusBarService(StatusStrip statusStrip)
		{
			// Spring makes the label take the free width, pushing the animation to the right end.
			this.label = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
			// Only an image is shown here.
			this.animation = new ToolStripStatusLabel { DisplayStyle = ToolStripItemDisplayStyle.Image };
			statusStrip.Items.Add(this.label);
			statusStrip.Items.Add(this.animation);
		}

		public string Text
		{
			get { return this.label.Text; }
		}

		public Image Animation
		{
			get { return this.animation.Image; }
			set { this.animation.Image = value; }
		}

		public void SetText(string text)
		{
			this.label.Text = text;
		}
	}
}
