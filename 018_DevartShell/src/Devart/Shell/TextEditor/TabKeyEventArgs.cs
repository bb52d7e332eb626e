using System;

namespace Devart.Shell.TextEditor
{
	/// <summary>
	/// Raised by the editor for Tab (Forward) and Shift+Tab; a handler that moves the focus sets
	/// Handled so no tab character is typed.
	/// </summary>
	public class TabKeyEventArgs : EventArgs
	{
		public TabKeyEventArgs(bool forward)
		{
			this.Forward = forward;
		}

		public bool Forward { get; private set; }

		public bool Handled { get; set; }
	}
}
