using System;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Tells which group of options changed (null when any may have).
	/// </summary>
	public class CompareOptionsChangeEventArgs : EventArgs
	{
		public CompareOptionsChangeEventArgs(object category)
		{
			this.Category = category;
		}

		public object Category { get; private set; }
	}
}
