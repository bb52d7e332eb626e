/*
 * Runs an external comparison program for a pair of files, one background thread per Compare call,
 * and builds its command line from a format string filled with quoted paths and titles. Compare
 * checks that the program exists, adds the new thread to a shared list under a lock, and then
 * starts it. The thread runs the process hidden, traces any stderr text, and raises
 * ComparisonCompleted after the process exits. Each thread removes itself from the list when it
 * ends. Dispose takes a snapshot of the list, clears it under the same lock, then aborts and joins
 * every thread still listed.
 */
namespace Devart.FolderCompare
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Threading;

	using Devart.Common;
	using Devart.CodeCompare;

	/// <summary>
	/// Creates CommandLine for binaryPath and argsFormat
	/// </summary>
	public class CommandLineFileComparer : IFileComparer, IDisposable
	{
		private string _binaryPath, _argsFormat;
		/// <summary>
		/// Threads whose comparison is still running; the list is its own lock and is shared by
		/// Compare, the worker threads and Dispose.
		/// </summary>
		private List<Thread> _comparisonThreads;

		/// <param name="binaryPath">Binary path for the external program</param>
		/// <param name="argsFormat">
		/// Argument format:
		/// 0 - left absolute path
		/// 1 - right absolute path
		/// 2 - left title
		/// 3 - right title
		/// For example: -file0 "{0}" -file1 "{1}" -leftTitle "{2}" -rightTitle "{3}" -exitautomatic
		/// </param>
		public CommandLineFileComparer(string binaryPath, string argsFormat)
			: base()
		{
			this._binaryPath = binaryPath;
			this._argsFormat = argsFormat;
			this._comparisonThreads = new List<Thread>();
		}

		private void RaiseComparisonCompleted(string sourceFilePath, string targetFilePath, bool isLeftFileTemp, bool isRightFileTemp)
		{
			if (ComparisonCompleted != null)
			{
				ComparisonCompleted(this, new FileComparisonCompletedEventArgs(sourceFilePath, targetFilePath, isLeftFileTemp, isRightFileTemp));
			}
		}

		#region IFileComparer members
		public event EventHandler<FileComparisonCompletedEventArgs> ComparisonCompleted;
		public void Compare(string sourceFilePath, string targetFilePath, string sourceFileTitle, string targetFileTitle, bool isLeftFileTemp, bool isRightFileTemp)
		{
			// The program is checked before any thread starts, so a bad configuration reaches the
			// caller at once as an ArgumentException.
			if (!File.Exists(_binaryPath))
			{
				throw new ArgumentException(Sh.Get_ConfigFileIsWrong());
			}

			// The variable is declared before it is assigned so the delegate can capture it and
			// remove its own Thread from the list in finally.
			Thread thread = null;
			thread = new Thread(delegate()
			{
				try
				{
					using (Process proc = new Process())
					{
						ProcessStartInfo procInfo = new ProcessStartInfo();
						procInfo.FileName = this._binaryPath;
						procInfo.Arguments = string.Format(this._argsFormat,
							CommandLineHelper.GetQuotedPath(sourceFilePath),
							CommandLineHelper.GetQuotedPath(targetFilePath),
							CommandLineHelper.GetQuotedParam(sourceFileTitle),
							CommandLineHelper.GetQuotedParam(targetFileTitle));
						procInfo.ErrorDialog = false;
						procInfo.RedirectStandardError = true;
						procInfo.RedirectStandardInput = true;
						procInfo.RedirectStandardOutput = true;
						// Redirecting the streams requires UseShellExecute to be false;
						// CreateNoWindow keeps a console program from showing a window.
						procInfo.UseShellExecute = false;
						procInfo.WindowStyle = ProcessWindowStyle.Hidden;
						procInfo.CreateNoWindow = true;
						proc.StartInfo = procInfo;
						proc.Start();
						// Stdout is drained asynchronously and stderr is read to its end before
						// waiting, so neither pipe buffer can fill and hold the child.
						proc.BeginOutputReadLine();
						string errorString = proc.StandardError.ReadToEnd();

						proc.WaitForExit();

						// Text on stderr does not fail the comparison; it is only traced, and the
						// completed event still fires.
						if (!string.IsNullOrEmpty(errorString))
						{
							Tracer.WriteInfo(Strings.ErrorExecutingComparisonProcess + errorString);
						}

						// This runs on the worker thread, not on the thread that called Compare,
						// so handlers that touch UI must marshal back themselves.
						this.RaiseComparisonCompleted(sourceFilePath, targetFilePath, isLeftFileTemp, isRightFileTemp);
					}
				}
				catch (ThreadAbortException)
				{
					// ignore it - external process could not be aborted
				}
				finally
				{
					lock (this._comparisonThreads)
					{
						this._comparisonThreads.Remove(thread);
					}
				}
			});

			// Adding the thread before Start means its own removal in finally always comes after
			// the add, so a finished thread is never left in the list.
			lock (this._comparisonThreads)
			{
				this._comparisonThreads.Add(thread);
			}

			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
		}
		#endregion

		#region IDisposable Members
		public void Dispose()
		{
			Thread[] threads;

			lock (this._comparisonThreads)
			{
				// The snapshot is taken under the lock but joined outside it, because each
				// worker's finally takes the same lock and would deadlock against a Join made
				// while holding it.
				threads = this._comparisonThreads.ToArray();
				this._comparisonThreads.Clear();
			}

			foreach (Thread thread in threads)
			{
				thread.Abort();
				// Join waits until the worker's finally has run; the worker's catch swallows the
				// ThreadAbortException.
				thread.Join();
			}
		}
		#endregion
	}
}
