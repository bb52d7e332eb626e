using System;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Base of the error reporters: a message given with the error is put in front of the
	/// exception by wrapping it.
	/// </summary>
	public abstract class OperationFailedProviderBase : IOperationFailedProvider
	{
		public abstract void ShowError(Exception exception);

		public virtual void ShowError(string message, Exception exception)
		{
			this.ShowError(string.IsNullOrEmpty(message) ? exception : new InvalidOperationException(message, exception));
		}
	}
}
