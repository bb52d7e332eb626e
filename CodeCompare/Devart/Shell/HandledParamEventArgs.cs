using System;

namespace Devart.Shell
{
	/// <summary>Event data with a parameter; a handler that uses the event sets Handled.</summary>
	public class HandledParamEventArgs<T> : EventArgs
	{
		public HandledParamEventArgs(T param)
		{
			this.Param = param;
		}

		public T Param { get; private set; }

		public bool Handled { get; set; }
	}
}
