using System;

namespace Devart.Shell.Compare
{
	public class TabEventArgs : EventArgs
	{
		public TabEventArgs(bool forward)
		{
			this.Forward = forward;
		}

		/// <summary>True for Tab, false for Shift+Tab.</summary>
		public bool Forward { get; private set; }
	}
}
