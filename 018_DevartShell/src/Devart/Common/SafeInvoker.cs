using System;
using System.Windows.Forms;

namespace Devart.Common
{
	/// <summary>
	/// Runs delegates on the UI (main) thread: directly when already there or when there is no
	/// window to marshal through, otherwise through the control's (or the main thread's) Invoke.
	/// </summary>
	public static class SafeInvoker
	{
		private static Control mainThreadControl;

		/// <summary>Makes the calling thread the one BeginInvoke and Invoke(method) marshal to.</summary>
		public static void SetCurrentThreadAsMain()
		{
			Control control = new Control();
			IntPtr handle = control.Handle;
			mainThreadControl = control;
		}

		public static void Invoke(MethodInvoker method)
		{
			Invoke(GetMainControl(), method);
		}

		public static void Invoke(Control control, MethodInvoker method)
		{
			if (control != null && !control.IsDisposed && control.IsHandleCreated && control.InvokeRequired)
				control.Invoke(method);
			else
				method();
		}

		/// <summary>Queues a delegate to the main thread; runs it at once when there is none.</summary>
		public static void BeginInvoke(Delegate method, params object[] args)
		{
			Control control = GetMainControl();
			if (control != null && !control.IsDisposed && control.IsHandleCreated)
				control.BeginInvoke(method, args);
			else
				method.DynamicInvoke(args);
		}

		private static Control GetMainControl()
		{
			if (mainThreadControl != null)
				return mainThreadControl;
			return Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
		}
	}
}
