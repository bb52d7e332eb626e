/*
 * A singleton reports failed operations. If a static exception handler delegate is set, ShowError
 * passes the exception to that handler. Otherwise it throws the exception again.
 */
using System;
using System.Windows;

namespace Devart.CodeCompare.Vs
{
	/// <summary>
	/// Share singleton
	/// </summary>
	public class VsOperationFailedProvider : OperationFailedProviderBase
	{
		/* Share singleton on the add-in */

		VsOperationFailedProvider()
		{
		}

		/// <summary>
		/// Singleton instance
		/// </summary>
		public static readonly VsOperationFailedProvider Instance = new VsOperationFailedProvider();
        /// <summary>
        /// Static, so one handler serves the whole process, and it can be replaced at any time.
        /// </summary>
        static ExceptionHandler handleExceptionDelegate;

        public static ExceptionHandler HandleExceptionDelegate
        {
            get { return VsOperationFailedProvider.handleExceptionDelegate; }
            set { VsOperationFailedProvider.handleExceptionDelegate = value; }
        }

        public static void HandleException(string caller, Exception ex)
        {
			VsOperationFailedProvider.Instance.ShowError(caller, ex);
        }

        public static void HandleException(Exception ex)
        {
			VsOperationFailedProvider.Instance.ShowError(ex);
        }

        public override void ShowError(Exception ex)
        {
            if (VsOperationFailedProvider.HandleExceptionDelegate != null)
            {
				// The handler is called with a null first argument and the exception as the
				// second.
				Devart.Shell.Compare.SafeInvoker.Invoke((Delegate)VsOperationFailedProvider.HandleExceptionDelegate, new object[] { null, ex });
                return;
            }
			// With no handler set, the exception goes to the caller of ShowError.
			throw ex;
		}
    }
}
