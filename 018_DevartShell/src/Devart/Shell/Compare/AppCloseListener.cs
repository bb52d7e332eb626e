using System;
using System.Runtime.InteropServices;
using Devart.Common.Ipc;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Watches this application's main window for the IPC service.
	/// </summary>
	public sealed class AppCloseListener : AppCloseListenerBase
	{
		private static readonly AppCloseListener instance = new AppCloseListener();

		private AppCloseListener()
		{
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
	}
}
