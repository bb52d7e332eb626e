/*
 * Routes exceptions from the integration to a handler set through the static
 * HandleExceptionDelegate. Both HandleException overloads go through the single Instance. The
 * one-argument ShowError invokes the delegate via SafeInvoker when one is set and otherwise
 * rethrows the exception to the caller.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Devart.Shell.Compare;
using Devart.CodeCompare;

namespace Devart.CodeCompare.Vs
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506", Justification = "Has a high Cyclomatic Complexity = 4 (<=20), and has moderate Class Coupling = 25 (<=45) ")]
	public class VsOperationFailedProvider : OperationFailedProviderBase
	{
		public static readonly VsOperationFailedProvider Instance = new VsOperationFailedProvider();

		/// <summary>
		/// Static, so a handler set once serves every caller of the shared Instance.
		/// </summary>
		private static ExceptionHandler _handleExceptionDelegate;
		private VsOperationFailedProvider()
		{
		}

		public static ExceptionHandler HandleExceptionDelegate
		{
			get { return _handleExceptionDelegate;}
			set { _handleExceptionDelegate = value; }
		}

		public static void HandleException(string caller, Exception ex)
		{
			Instance.ShowError(caller, ex);
		}

		public static void HandleException(Exception ex)
		{
			Instance.ShowError(ex);
		}

		public override void ShowError(Exception ex)
		{
			if (_handleExceptionDelegate != null)
				SafeInvoker.Invoke(_handleExceptionDelegate, null, ex);
			else
				throw ex;
		}
	}
}
