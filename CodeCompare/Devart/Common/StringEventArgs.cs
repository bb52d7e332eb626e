using System;

namespace Devart.Common
{
	/// <summary>Event data of a text event, such as a paste into an editor.</summary>
	public class StringEventArgs : EventArgs
	{
	}
}
