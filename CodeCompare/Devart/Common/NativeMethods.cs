/*
 * Declares sequential-layout structures, flags and constants that mirror Win32 definitions so the
 * Win32 calls elsewhere can marshal them. The code here holds no logic of its own.
 */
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
			/// <summary>
			/// Edges are in pixels; right and bottom lie just outside the rectangle.
			/// </summary>
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct PAINTSTRUCT
		{
			public System.IntPtr hdc;
			/// <summary>
			/// An unannotated bool marshals as the 4-byte Win32 BOOL.
			/// </summary>
			public bool fErase;
			/// <summary>
			/// The area that needs repainting.
			/// </summary>
			public RECT rcPaint;
			public bool fRestore;
			public bool fIncUpdate;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
			public byte[] rgbReserved;
		}

		/// <summary>
		/// Show commands for ShowWindow.
		/// </summary>
		public const int SW_HIDE = 0;
		public const int SW_SHOWMINIMIZED = 2;
		public const int SW_SHOW = 5;
		public const int SW_RESTORE = 9;

		/// <summary>
		/// Style bits tested against WINDOWINFO.dwStyle.
		/// </summary>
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
			/// <summary>
			/// Win32 reads this size field to know the structure's size, so it is set before the
			/// call.
			/// </summary>
			public uint dwSize;
			public uint th32ProcessID;
			public uint th32ParentProcessID;
			/// <summary>
			/// Holds the executable's file name, up to the classic path length of 260 characters.
			/// </summary>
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

		// Structures of the Win32 calls of the Visual Studio package alone.

		public enum TOKEN_ACCESS_LEVELS : uint
		{
			TOKEN_QUERY = 0x0008
		}

		public enum TOKEN_INFORMATION_CLASS
		{
			/// <summary>
			/// The information class used to ask a token for its elevation type.
			/// </summary>
			TokenElevationType = 18
		}

		public enum TOKEN_ELEVATION_TYPE
		{
			/// <summary>
			/// The values follow on from 1: Full is 2 and Limited is 3.
			/// </summary>
			TokenElevationTypeDefault = 1,
			TokenElevationTypeFull,
			TokenElevationTypeLimited
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct SYSTEMINFO
		{
			public ushort wProcessorArchitecture;
			public ushort wReserved;
			public uint dwPageSize;
			/// <summary>
			/// IntPtr fields give the structure different sizes in 32-bit and 64-bit processes.
			/// </summary>
			public System.IntPtr lpMinimumApplicationAddress;
			public System.IntPtr lpMaximumApplicationAddress;
			public System.UIntPtr dwActiveProcessorMask;
			public uint dwNumberOfProcessors;
			public uint dwProcessorType;
			public uint dwAllocationGranularity;
			public ushort wProcessorLevel;
			public ushort wProcessorRevision;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct MEMORYSTATUSEX
		{
			/// <summary>
			/// GlobalMemoryStatusEx expects the structure's size here before the call.
			/// </summary>
			public uint dwLength;
			public uint dwMemoryLoad;
			/// <summary>
			/// 64-bit counts report memory sizes beyond what a uint can hold.
			/// </summary>
			public ulong ullTotalPhys;
			public ulong ullAvailPhys;
			public ulong ullTotalPageFile;
			public ulong ullAvailPageFile;
			public ulong ullTotalVirtual;
			public ulong ullAvailVirtual;
			public ulong ullAvailExtendedVirtual;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct MEMORYSTATUS
		{
			/// <summary>
			/// Set to the structure's size before GlobalMemoryStatus is called.
			/// </summary>
			public uint dwLength;
			public uint dwMemoryLoad;
			public uint dwTotalPhys;
			public uint dwAvailPhys;
			public uint dwTotalPageFile;
			public uint dwAvailPageFile;
			public uint dwTotalVirtual;
			public uint dwAvailVirtual;
		}
	}
}
