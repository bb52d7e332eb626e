/*
 * Writes timestamped INFO and ERROR lines to trace.log in the folder given to Initialize,
 * appending with AutoFlush, or to System.Diagnostics.Trace while no file is open. One lock guards
 * the writer and the first-error flag. WriteError raises OnFirstError only for the first error,
 * after its line is written. Finish closes the file, and later lines go to Trace again.
 */
using System;
using System.IO;

namespace Devart.Common
{
	/// <summary>
	/// Writes errors and information lines to a log file in the folder given to Initialize (to the
	/// trace listeners until then). The first error written raises OnFirstError once.
	/// </summary>
	public static class Tracer
	{
		private static readonly object sync = new object();
		private static StreamWriter writer;
		private static bool errorWritten;

		public static event EventHandler OnFirstError;

		public static void Initialize(string folder)
		{
			lock (sync)
			{
				// A repeated Initialize keeps the file that is already open.
				if (writer != null)
					return;
				try
				{
					Directory.CreateDirectory(folder);
					writer = new StreamWriter(Path.Combine(folder, "trace.log"), true) { AutoFlush = true };
				}
				catch (IOException)
				{
				}
				catch (UnauthorizedAccessException)
				{
				}
			}
		}

		public static void Finish()
		{
			lock (sync)
			{
				if (writer != null)
					writer.Dispose();
				writer = null;
			}
		}

		public static void WriteInfo(string message)
		{
			Write("INFO", message);
		}

		public static void WriteError(Exception exception)
		{
			Write("ERROR", Convert.ToString(exception));
			EventHandler handler = null;
			lock (sync)
			{
				if (!errorWritten)
				{
					errorWritten = true;
					handler = OnFirstError;
				}
			}
			// Invoked after the lock is released, so other threads can log while the handler runs.
			if (handler != null)
				handler(null, EventArgs.Empty);
		}

		private static void Write(string kind, string message)
		{
			string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + kind + " " + message;
			lock (sync)
			{
				if (writer != null)
					writer.WriteLine(line);
				else
					System.Diagnostics.Trace.WriteLine(line);
			}
		}
	}
}
