using System;
using System.Windows.Forms;

namespace Devart.Shell
{
	/// <summary>
	/// A mouse action over an editor at a screen point; a handler sets Handled to keep the editor
	/// from seeing it.
	/// </summary>
	public class TextMouseEventArgs : EventArgs
	{
		public TextMouseEventArgs(TextMouseAction action, MouseButtons button, bool handled, int x, int y)
		{
			this.Action = action;
			this.Button = button;
			this.Handled = handled;
			this.X = x;
			this.Y = y;
		}

		public TextMouseAction Action { get; private set; }

		public MouseButtons Button { get; private set; }

		public bool Handled { get; set; }

		public int X { get; private set; }

		public int Y { get; private set; }
	}
}
