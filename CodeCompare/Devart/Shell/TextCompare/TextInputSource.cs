using System;
using Devart.Common;

namespace Devart.Shell.TextCompare
{
	/// <summary>One kind of user input (keyboard or mouse); tells which window got it.</summary>
	public sealed class TextInputSource
	{
		public event ParamEventHandler<IntPtr> InputChanged;

		internal void Raise(IntPtr hwnd)
		{
			if (InputChanged != null)
				InputChanged(this, new ParamEventArgs<IntPtr>(hwnd));
		}
	}
}
