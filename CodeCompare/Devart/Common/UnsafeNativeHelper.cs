using System;
using System.Runtime.InteropServices;

namespace Devart.Common
{
	/// <summary>
	/// Win32 calls whose entry point differs between 32- and 64-bit processes (Visual Studio package
	/// alone).
	/// </summary>
	public static class UnsafeNativeHelper
	{
		/// <summary>Sets a window long (a window procedure here) and returns the previous value.</summary>
		public static IntPtr SetWindowLong(IntPtr hWnd, int index, IntPtr value)
		{
			return IntPtr.Size == 8 ? SetWindowLongPtr64(hWnd, index, value) : new IntPtr(SetWindowLong32(hWnd, index, value.ToInt32()));
		}

		/// <summary>The caller keeps the delegate alive while the window uses it.</summary>
		public static IntPtr SetWindowLong(IntPtr hWnd, int index, UnsafeNativeMethods.WndProc wndProc)
		{
			return SetWindowLong(hWnd, index, Marshal.GetFunctionPointerForDelegate(wndProc));
		}

		[DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")]
		private static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int index, IntPtr value);

		[DllImport("user32.dll", EntryPoint = "SetWindowLong")]
		private static extern int SetWindowLong32(IntPtr hWnd, int index, int value);
	}
}
