using System;

namespace Devart.Shell.Compare
{
	/// <summary>An error of an operation; a handler that reports it sets Handled.</summary>
	public class OperationFailedEventArgs : EventArgs
	{
		public OperationFailedEventArgs(Exception exception)
		{
			this.Exception = exception;
		}

		public Exception Exception { get; private set; }

		public bool Handled { get; set; }
	}
}
