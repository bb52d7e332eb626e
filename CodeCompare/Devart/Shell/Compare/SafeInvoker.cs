using System;
using System.Threading;
using System.Windows.Forms;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Runs delegates on the thread marked as main, through a control created on that thread. Called on
	/// the main thread itself, or before any thread is marked, the delegate runs at once.
	/// </summary>
	public static class SafeInvoker
	{
		private static Control mainThreadControl;

		public static void SetCurrentThreadAsMain()
		{
			var control = new Control();
			control.CreateControl();
			IntPtr handle = control.Handle;
			mainThreadControl = control;
		}

		public static object Invoke(Delegate method, params object[] args)
		{
			Control control = mainThreadControl;
			if (control == null || !control.InvokeRequired)
				return method.DynamicInvoke(args);
			return control.Invoke(method, args);
		}

		/// <summary>Runs a delegate on the thread of a control (directly when already there or when it has no window).</summary>
		public static void Invoke(Control control, MethodInvoker method)
		{
			if (control != null && !control.IsDisposed && control.IsHandleCreated && control.InvokeRequired)
				control.Invoke(method);
			else
				method();
		}

		public static void BeginInvoke(Delegate method, params object[] args)
		{
			Control control = mainThreadControl;
			if (control == null)
				ThreadPool.QueueUserWorkItem(state => method.DynamicInvoke(args));
			else
				control.BeginInvoke(method, args);
		}
	}
}
