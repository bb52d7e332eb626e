using System.Runtime.InteropServices;

namespace Devart.Common
{
	/// <summary>
	/// Structures and constants of the Win32 calls that <see cref="UnsafeNativeMethods"/> does in managed code.
	/// </summary>
	public static class NativeMethods
	{
		// Structures of the Visual Studio package's editor adapter.

		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct PAINTSTRUCT
		{
			public System.IntPtr hdc;
			public bool fErase;
			public RECT rcPaint;
			public bool fRestore;
			public bool fIncUpdate;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
			public byte[] rgbReserved;
		}

		public const int SW_HIDE = 0;
		public const int SW_SHOWMINIMIZED = 2;
		public const int SW_SHOW = 5;
		public const int SW_RESTORE = 9;

		public const uint STYLE_WS_MINIMIZE = 0x20000000;
		public const uint STYLE_WS_VISIBLE = 0x10000000;

		[System.Flags]
		public enum SnapshotFlags : uint
		{
			Process = 0x00000002,
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct PROCESSENTRY32
		{
			public uint dwSize;
			public uint th32ProcessID;
			public uint th32ParentProcessID;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string szExeFile;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct WINDOWINFO
		{
			public uint cbSize;
			public uint dwStyle;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct POINT
		{
			public int x;
			public int y;
		}
	}
}
