using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Devart.Common.Ipc;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Watches this application's main window for the IPC service, and the process's main window
	/// (Visual Studio's, in the package) for closing and activation.
	/// </summary>
	public sealed class AppCloseListener : AppCloseListenerBase
	{
		private static readonly AppCloseListener instance = new AppCloseListener();

		private AppCloseListener()
		{
			MainWindowDestroy += delegate { IsMainWindowDestroyed = true; };
			IntPtr handle = Process.GetCurrentProcess().MainWindowHandle;
			if (handle != IntPtr.Zero)
				new MainWindowHook(this).AssignHandle(handle);
		}

		public static AppCloseListener Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// Visual Studio's start window stands in for its main window, which stays hidden while the
		/// start window is open.
		/// </summary>
		public bool FindQuickStartWindow()
		{
			return HasMainWindow && !IsWindowVisible(MainWindowHandle);
		}

		[DllImport("user32.dll")]
		private static extern bool IsWindowVisible(IntPtr hWnd);

		/// <summary>The main window is asked to close; a handler may cancel it.</summary>
		public event CancelEventHandler MainWindowClose;

		public event EventHandler MainWindowActivating;

		public bool IsMainWindowDestroyed { get; private set; }

		/// <summary>True when a handler cancelled the close.</summary>
		internal bool OnMainWindowClose()
		{
			CancelEventArgs e = new CancelEventArgs();
			if (MainWindowClose != null)
				MainWindowClose(this, e);
			return e.Cancel;
		}

		internal void OnMainWindowActivating()
		{
			if (MainWindowActivating != null)
				MainWindowActivating(this, EventArgs.Empty);
		}

		internal void OnMainWindowDestroyed()
		{
			RaiseMainWindowDestroy();
		}
	}
}
