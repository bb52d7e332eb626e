using System;

namespace Devart.Shell
{
	public class TextChangedEventArgs : EventArgs
	{
	}
}
