using System;

namespace Devart.Shell.Compare
{
	/// <summary>Reports a failed operation to the user.</summary>
	public interface IOperationFailedProvider
	{
		void ShowError(Exception exception);

		void ShowError(string message, Exception exception);
	}
}
