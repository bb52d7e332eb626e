/*
 * Gives the command-line tool its output channel, a per-listener cache of file-support answers,
 * and a search for the IDE process that launched it. Messages and errors all go to one IOutput,
 * standard or error output, chosen at construction. ParentHandler is worked out once on first
 * access by walking up the process tree through a Windows Toolhelp snapshot. The walk stops at the
 * first ancestor with a matching process name that owns an active IPC listener.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Devart.CodeCompare.Ipc;
using Devart.Common;
using Devart.Common.Ipc;
using CodeCompareCmd.Output;
namespace CodeCompareCmd
{
	public class CompareProcessHelper
	{
		/// <summary>
		/// Holds one file-support answer per listener, filled only by CheckFileSupport.
		/// </summary>
		private readonly Dictionary<PipeIdentifier, IpcResult> dict = new Dictionary<PipeIdentifier, IpcResult>();
		private string[] filesToCheckSupport;

		private PipeIdentifier parentHandler;
		/// <summary>
		/// Marks that the parent search has run, so a null result is cached too and the process
		/// tree is not walked again.
		/// </summary>
		private bool checkedParentHandler;
		private IOutput output;

		internal CompareProcessHelper(string[] filesToCheckSupport, bool useStandardOutput)
		{
			this.filesToCheckSupport = filesToCheckSupport;
			if (useStandardOutput)
				this.output = new StandardOutput();
			else
				this.output = new ErrorOutput();
		}

		public IOutput Output
		{
			get { return output; }
		}

		public void ShowMessage(string message)
		{
			output.WriteLine(message);
		}

		public void ShowError(string message)
		{
			output.WriteErrorLine(message);
		}

		public void ShowTimeoutError(ListenerType listenerType, bool blockedCaller)
		{
			string message = (listenerType == ListenerType.Pipe ? LangResx.PipeListenerTimeoutError : LangResx.SocketListenerTimeoutError) + LangResx.CodeCompareDoNotResponding;
			if (listenerType == ListenerType.Pipe && !blockedCaller)
				message = message + LangResx.ByThisComparisonWasUsingClipboard;
			ShowError(message);
		}

		public void ShowIpcError()
		{
			output.WriteErrorLine(LangResx.CodeCompareIsUnableToProcessRequest);
		}

		/// <summary>
		/// Answers are cached per listener, failures included, so each listener is asked at most
		/// once. Only an IDE listener is asked (it knows its projects); others get Ok without a request.
		/// </summary>
		public IpcResult CheckFileSupport(PipeIdentifier listener)
		{
			if (dict.TryGetValue(listener, out IpcResult r)) return r;

			if (listener.ListenerType != ListenerType.VisualStudio)
				r = IpcResult.Ok;
			else
			{
				var command = new IpcCommand(IpcCommandType.FileSupported);
				// Each path is written into the command item with the same index, so Items must
				// have at least as many slots as filesToCheckSupport. Empty entries leave their
				// slot untouched.
				for (int i = 0; i < filesToCheckSupport.Length; i++)
				{
					string file = filesToCheckSupport[i];
					if (!string.IsNullOrEmpty(file))
						command.Items[i].FileName = file;
				}

				r = IPCService.Instance.Send(listener, command, 5000);
			}

			dict[listener] = r;
			return r;
		}

		public PipeIdentifier ParentHandler
		{
			get
			{
				if (!checkedParentHandler)
				{
					parentHandler = FindParentHandler();
					checkedParentHandler = true;
				}

				return parentHandler;
			}
		}

		/// <summary>
		/// Listeners are read once before the walk. An ancestor counts only if its lower-cased name
		/// is one of the three listed and a listener carries its process ID; otherwise the walk
		/// climbs further and ends with null at the top.
		/// </summary>
		private static PipeIdentifier FindParentHandler()
		{
			System.Diagnostics.Process process;
			PipeIdentifier result = null;

			List<int> checkedProcessIDs = new List<int>();
			process = GetParent(System.Diagnostics.Process.GetCurrentProcess());

			var pipes = IPCService.Instance.GetActiveListeners();
			while (process != null)
			{
				// A process ID seen before means the parent chain loops back on itself, and the
				// walk ends without a result.
				if (checkedProcessIDs.Contains(process.Id))
				{
					// Circular recursion, this is a bad parent process ID and we should break the cycle
					break;
				}
				checkedProcessIDs.Add(process.Id);

				string name = process.ProcessName.ToLowerInvariant();
				if (name == "devenv" || name == "eclipse" || name == "bds")
				{
					int processId = process.Id;
					foreach (var pipe in pipes)
						if (pipe.ProcessId == processId)
						{
							result = pipe;
							break;
						}
				}
				if (result != null)
					break;
				process = GetParent(process);
			}
			return result;
		}

		/// <summary>
		/// Scans a Toolhelp process snapshot for the entry of p and opens its parent. A parent ID
		/// of 0, a parent that no longer exists (ArgumentException), or any other failure gives
		/// null.
		/// </summary>
		private static System.Diagnostics.Process GetParent(System.Diagnostics.Process p)
		{
			int cProcessID = p.Id;
			System.Diagnostics.Process result = null;
			IntPtr snapHandle = IntPtr.Zero;

			try
			{
				NativeMethods.PROCESSENTRY32 process = new NativeMethods.PROCESSENTRY32();
				process.dwSize = (uint)Marshal.SizeOf(typeof(NativeMethods.PROCESSENTRY32));
				snapHandle = UnsafeNativeMethods.CreateToolhelp32Snapshot(NativeMethods.SnapshotFlags.Process, 0);
				if (UnsafeNativeMethods.Process32First(snapHandle, ref process))
				{
					do
					{
						if (process.th32ProcessID == cProcessID)
						{
							if (process.th32ParentProcessID == 0)
								break;
							try
							{
								result = System.Diagnostics.Process.GetProcessById((int)process.th32ParentProcessID);
							}
							catch (ArgumentException)
							{
								break;
							}
							break;
						}
					} while (UnsafeNativeMethods.Process32Next(snapHandle, ref process));
				}
			}
			catch (Exception) { }
			finally
			{
				UnsafeNativeMethods.CloseHandle(snapHandle);
			}

			return result;
		}
	}
}
