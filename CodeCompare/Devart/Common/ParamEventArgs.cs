using System;

namespace Devart.Common
{
	/// <summary>Event data carrying one parameter.</summary>
	public class ParamEventArgs<T> : EventArgs
	{
		public ParamEventArgs(T param)
		{
			this.Param = param;
		}

		public T Param { get; private set; }
	}
}
