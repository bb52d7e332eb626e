/*
 * Gives the rest of the code Win32-shaped calls. The DllImport declarations serve the Visual
 * Studio package on Windows. The managed methods work on this process's WinForms controls,
 * System.Diagnostics and /proc instead. Window calls look up the control with Control.FromHandle
 * and return false or 0 when the handle is not one of this process's controls. A process snapshot
 * is a managed list behind a GCHandle: CreateToolhelp32Snapshot makes it, Process32First and
 * Process32Next walk it, and CloseHandle frees it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Devart.Common
{
	/// <summary>
	/// The Win32 calls the code makes, done in managed code: windows are this process's WinForms forms,
	/// the process snapshot comes from System.Diagnostics and /proc, named pipes are Mono's
	/// CoreFxPipe_&lt;name&gt; sockets in the temp folder.
	/// </summary>
	public static class UnsafeNativeMethods
	{
		/// <summary>
		/// These are standard Win32 message numbers and a SetWindowPos flag. SendMessage and
		/// SetWindowPos below test for them.
		/// </summary>
		public const int WM_INITDIALOG = 0x0110;
		public const int WM_SETREDRAW = 0x000B;
		public const uint SWP_NOSIZE = 0x0001;

		// Win32 calls of the Visual Studio package's editor adapter.

		public const int SM_CXVSCROLL = 2;
		/// <summary>
		/// HRESULT codes. The unchecked cast stores the high-bit value as a negative int instead of
		/// failing to compile.
		/// </summary>
		public const int S_OK = 0;
		public const int E_INVALIDARG = unchecked((int)0x80070057);

		/// <summary>
		/// This is the shape of a window procedure, as installed through
		/// UnsafeNativeHelper.SetWindowLong and forwarded to by CallWindowProc.
		/// </summary>
		public delegate IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll")]
		public static extern IntPtr CallWindowProc(IntPtr previousWndProc, IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll")]
		public static extern int GetWindowLong(IntPtr hWnd, int index);

		[DllImport("user32.dll")]
		public static extern IntPtr GetParent(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern bool GetWindowRect(IntPtr hWnd, ref NativeMethods.RECT rect);

		/// <summary>The Win32 RECT lands in the rectangle as X = left, Y = top, Width = right, Height = bottom.</summary>
		[DllImport("user32.dll")]
		public static extern bool GetClientRect(IntPtr hWnd, ref System.Drawing.Rectangle rect);

		[DllImport("user32.dll")]
		public static extern bool ScreenToClient(IntPtr hWnd, ref System.Drawing.Point point);

		[DllImport("user32.dll")]
		public static extern bool InvalidateRect(IntPtr hWnd, IntPtr rect, bool erase);

		[DllImport("user32.dll")]
		public static extern bool RedrawWindow(IntPtr hWnd, IntPtr updateRect, IntPtr updateRegion, int flags);

		[DllImport("user32.dll")]
		public static extern IntPtr BeginPaint(IntPtr hWnd, ref NativeMethods.PAINTSTRUCT paint);

		[DllImport("user32.dll")]
		public static extern bool EndPaint(IntPtr hWnd, ref NativeMethods.PAINTSTRUCT paint);

		[DllImport("user32.dll")]
		public static extern int GetSystemMetrics(int index);

		[DllImport("gdi32.dll")]
		public static extern int SetPixel(IntPtr hdc, int x, int y, int color);

		[DllImport("gdi32.dll")]
		public static extern int GetPixel(IntPtr hdc, int x, int y);

		/// <summary>
		/// Drop target callbacks as OLE calls them; the adapter forwards them to WinForms drag events.
		/// </summary>
		[ComVisible(true), Guid("00000122-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		public interface IOleDropTarget
		{
			int OleDragEnter(object dataObject, int keyState, long lpoint, ref int pdwEffect);
			int OleDragOver(int grfKeyState, long lpoint, ref int pdwEffect);
			int OleDragLeave();
			int OleDrop(object dataObject, int keyState, long lpoint, ref int pdwEffect);
		}

		/// <summary>
		/// True when the pipe exists; false otherwise (the caller then takes it as not found).
		/// </summary>
		public static bool WaitNamedPipe(string name, int timeout)
		{
			// Only the part after the last backslash or slash is kept. For example,
			// "\\.\pipe\Sync" becomes "Sync", so the check is for CoreFxPipe_Sync in the temp
			// folder. A name with neither separator gives -1 + 1 = 0, so the whole name is kept.
			string pipeName = name.Substring(Math.Max(name.LastIndexOf('\\'), name.LastIndexOf('/')) + 1);
			return File.Exists(Path.Combine(Path.GetTempPath(), "CoreFxPipe_" + pipeName));
		}

		/// <summary>
		/// Any process may bring its window forward here.
		/// </summary>
		public static bool AllowSetForegroundWindow(uint processId)
		{
			return true;
		}

		public static IntPtr CreateToolhelp32Snapshot(NativeMethods.SnapshotFlags flags, uint processId)
		{
			var entries = new List<NativeMethods.PROCESSENTRY32>();
			// Each process that Process.GetProcesses returns becomes one entry holding its id,
			// parent id and ProcessName.
			foreach (Process process in Process.GetProcesses())
			{
				var entry = new NativeMethods.PROCESSENTRY32();
				entry.th32ProcessID = (uint)process.Id;
				entry.th32ParentProcessID = (uint)GetParentProcessId(process.Id);
				entry.szExeFile = process.ProcessName;
				entries.Add(entry);
			}
			// The GCHandle keeps the list alive and turns it into an IntPtr that stands for the
			// snapshot. The list stays in memory until CloseHandle frees the handle.
			return GCHandle.ToIntPtr(GCHandle.Alloc(new Snapshot { Entries = entries }));
		}

		public static bool Process32First(IntPtr snapshot, ref NativeMethods.PROCESSENTRY32 entry)
		{
			((Snapshot)GCHandle.FromIntPtr(snapshot).Target).Position = 0;
			// Resetting Position to 0 lets a snapshot be walked again from the start. The first
			// entry is then handed out by Process32Next.
			return Process32Next(snapshot, ref entry);
		}

		public static bool Process32Next(IntPtr snapshot, ref NativeMethods.PROCESSENTRY32 entry)
		{
			var state = (Snapshot)GCHandle.FromIntPtr(snapshot).Target;
			// Once every entry has been handed out this returns false, which ends the caller's
			// loop.
			if (state.Position >= state.Entries.Count)
				return false;
			// Assigning the stored entry overwrites every field, so the caller's dwSize is saved
			// first and put back afterwards.
			uint size = entry.dwSize;
			entry = state.Entries[state.Position++];
			entry.dwSize = size;
			return true;
		}

		public static bool CloseHandle(IntPtr handle)
		{
			// A zero handle is refused. Any other handle is freed as a GCHandle, so it is expected
			// to come from CreateToolhelp32Snapshot.
			if (handle == IntPtr.Zero)
				return false;
			GCHandle.FromIntPtr(handle).Free();
			return true;
		}

		public static uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId)
		{
			// A handle that belongs to a control of this process reports the current process id;
			// any other handle reports 0. The returned thread id is always 0.
			processId = Control.FromHandle(hWnd) != null ? (uint)Process.GetCurrentProcess().Id : 0;
			return 0;
		}

		/// <summary>The active form; with no window manager to activate one, the form holding the focus.</summary>
		public static IntPtr GetForegroundWindow()
		{
			Form form = Form.ActiveForm ?? Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.ContainsFocus);
			return form != null ? form.Handle : IntPtr.Zero;
		}

		public static bool GetWindowInfo(IntPtr hWnd, ref NativeMethods.WINDOWINFO info)
		{
			var form = Control.FromHandle(hWnd) as Form;
			if (form == null)
				return false;
			// Only dwStyle is filled, with the visible and minimized bits; the other fields are
			// left as the caller set them.
			info.dwStyle = (form.Visible ? NativeMethods.STYLE_WS_VISIBLE : 0) |
				(form.WindowState == FormWindowState.Minimized ? NativeMethods.STYLE_WS_MINIMIZE : 0);
			return true;
		}

		public static bool ShowWindow(IntPtr hWnd, int command)
		{
			var form = Control.FromHandle(hWnd) as Form;
			if (form == null)
				return false;
			// The form is shown before WindowState changes, so a hidden form becomes visible and
			// is then minimized or restored. Any other command only shows it.
			switch (command)
			{
				case NativeMethods.SW_HIDE:
					form.Hide();
					break;
				case NativeMethods.SW_SHOWMINIMIZED:
					form.Show();
					form.WindowState = FormWindowState.Minimized;
					break;
				case NativeMethods.SW_RESTORE:
					form.Show();
					form.WindowState = FormWindowState.Normal;
					break;
				default:
					form.Show();
					break;
			}
			return true;
		}

		public static bool SetForegroundWindow(IntPtr hWnd)
		{
			var form = Control.FromHandle(hWnd) as Form;
			if (form == null)
				return false;
			form.Activate();
			return true;
		}

		public static bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags)
		{
			Control control = Control.FromHandle(hWnd);
			if (control == null)
				return false;
			control.Location = new System.Drawing.Point(x, y);
			// The control is always moved, but it is resized only when the SWP_NOSIZE bit is
			// clear. For example, flags 0x0011 (SWP_NOSIZE | SWP_NOACTIVATE) keep the current
			// size.
			if ((flags & SWP_NOSIZE) == 0)
				control.Size = new System.Drawing.Size(cx, cy);
			return true;
		}

		/// <summary>
		/// Only WM_SETREDRAW means something here: turning redraw back on repaints the control.
		/// </summary>
		public static IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam)
		{
			Control control = Control.FromHandle(hWnd);
			// A redraw switched off (wParam 0) and every other message do nothing. The result is
			// always zero.
			if (control != null && msg == WM_SETREDRAW && wParam != 0)
				control.Invalidate(true);
			return IntPtr.Zero;
		}

		/// <summary>
		/// Compares as Explorer sorts names: case-insensitive, runs of digits by their numeric value.
		/// </summary>
		public static int StrCmpLogicalW(string x, string y)
		{
			// Digit runs are compared as numbers and other characters one at a time. For example,
			// "file2" against "file10" reaches the runs "2" and "10". Their lengths are 1 and 2,
			// so the result is -1.
			int i = 0, j = 0;
			while (i < x.Length && j < y.Length)
			{
				if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
				{
					int si = i, sj = j;
					while (i < x.Length && char.IsDigit(x[i])) i++;
					while (j < y.Length && char.IsDigit(y[j])) j++;
					// Leading zeros are dropped first. A longer run is then the larger number, and
					// runs of equal length compare digit by digit. "007" and "7" both become "7"
					// and compare equal, so the walk goes on.
					string a = x.Substring(si, i - si).TrimStart('0'), b = y.Substring(sj, j - sj).TrimStart('0');
					int result = a.Length != b.Length ? a.Length.CompareTo(b.Length) : string.CompareOrdinal(a, b);
					if (result != 0)
						return Math.Sign(result);
				}
				else
				{
					// A single character is compared using the current culture, ignoring case. So
					// "A" and "a" are equal and both indexes move on by one.
					int result = string.Compare(x, i, y, j, 1, StringComparison.CurrentCultureIgnoreCase);
					if (result != 0)
						return Math.Sign(result);
					i++;
					j++;
				}
			}
			// When one string runs out, the one with fewer characters left sorts first. For
			// example, "abc" against "abcd" leaves 0 and 1, giving -1.
			return (x.Length - i).CompareTo(y.Length - j);
		}

		/// <summary>
		/// Parent id from /proc/&lt;pid&gt;/stat (the field after the state); 0 where it can't be read.
		/// </summary>
		private static int GetParentProcessId(int processId)
		{
			try
			{
				string stat = File.ReadAllText("/proc/" + processId + "/stat");
				// The stat line reads "pid (name) state ppid …". Cutting two characters past the
				// last ")" skips a name that itself holds ")". For example, "42 (sh) S 1 …"
				// becomes "S 1 …", and fields[1] is "1".
				string[] fields = stat.Substring(stat.LastIndexOf(')') + 2).Split(' ');
				return int.Parse(fields[1]);
			}
			catch
			{
				// Any failure, such as a process that has exited or a missing /proc, gives 0.
				return 0;
			}
		}

		// Win32 calls of the Visual Studio package alone (it runs inside Visual Studio on Windows).

		[DllImport("ole32.dll")]
		public static extern int RegisterDragDrop(IntPtr hwnd, IOleDropTarget target);

		[DllImport("ole32.dll")]
		public static extern int RevokeDragDrop(IntPtr hwnd);

		/// <summary>
		/// This is the callback of EnumChildWindows. In Win32, returning false stops the
		/// enumeration.
		/// </summary>
		public delegate bool EnumWindowsCallback3(IntPtr hwnd, IntPtr lParam);

		[DllImport("user32.dll")]
		public static extern bool ClientToScreen(IntPtr hWnd, ref System.Drawing.Point point);

		[DllImport("user32.dll")]
		public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

		[DllImport("user32.dll")]
		public static extern IntPtr GetWindow(IntPtr hWnd, uint command);

		[DllImport("user32.dll")]
		public static extern bool EnumChildWindows(IntPtr hWndParent, EnumWindowsCallback3 callback, IntPtr lParam);

		/// <summary>
		/// With the Unicode char set the class name arrives as UTF-16 text. maxCount should not
		/// exceed the builder's capacity.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		public static extern int GetClassName(IntPtr hWnd, System.Text.StringBuilder className, int maxCount);

		[DllImport("gdi32.dll")]
		public static extern bool DeleteObject(IntPtr hObject);

		/// <summary>
		/// SetLastError lets Marshal.GetLastWin32Error report why the call failed.
		/// </summary>
		[DllImport("advapi32.dll", SetLastError = true)]
		public static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);

		[DllImport("advapi32.dll", SetLastError = true)]
		public static extern bool GetTokenInformation(IntPtr tokenHandle, NativeMethods.TOKEN_INFORMATION_CLASS informationClass, IntPtr information, uint informationLength, out uint returnLength);

		[DllImport("kernel32.dll")]
		public static extern bool IsWow64Process(IntPtr process, ref bool wow64Process);

		[DllImport("kernel32.dll")]
		public static extern void GetNativeSystemInfo(ref NativeMethods.SYSTEMINFO systemInfo);

		[DllImport("kernel32.dll")]
		public static extern void GetSystemInfo(ref NativeMethods.SYSTEMINFO systemInfo);

		[DllImport("kernel32.dll")]
		public static extern bool GlobalMemoryStatusEx(ref NativeMethods.MEMORYSTATUSEX buffer);

		[DllImport("kernel32.dll")]
		public static extern void GlobalMemoryStatus(ref NativeMethods.MEMORYSTATUS buffer);

		/// <summary>
		/// This is the state behind a snapshot handle: the entries, plus the index of the next one
		/// Process32Next hands out.
		/// </summary>
		private sealed class Snapshot
		{
			public List<NativeMethods.PROCESSENTRY32> Entries;
			public int Position;
		}
	}
}
