using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Devart.Common
{
	/// <summary>
	/// A machine-wide lock shared by name between processes: a lock file in the temp folder, created
	/// exclusively and holding the owner's process id. A file left by a process that has exited does not
	/// count. Release may be called when not held.
	/// </summary>
	public sealed class NamedLock
	{
		private const int DefaultTimeout = 30000;
		private readonly string path;
		private bool held;

		public NamedLock(string name)
		{
			this.path = Path.Combine(Path.GetTempPath(), name + ".lock");
		}

		/// <summary>
		/// Waits for the lock; false when it could not be taken in time.
		/// </summary>
		public bool WaitOne()
		{
			return WaitOne(DefaultTimeout);
		}

		public bool WaitOne(int timeout)
		{
			int start = Environment.TickCount;
			while (true)
			{
				try
				{
					using (var stream = new FileStream(this.path, FileMode.CreateNew, FileAccess.Write))
					using (var writer = new StreamWriter(stream))
						writer.Write(Process.GetCurrentProcess().Id);
					this.held = true;
					return true;
				}
				catch (IOException)
				{
					if (!OwnerIsAlive())
					{
						try { File.Delete(this.path); } catch (IOException) { }
						continue;
					}
				}
				if (Environment.TickCount - start >= timeout)
					return false;
				Thread.Sleep(50);
			}
		}

		public void Release()
		{
			if (!this.held)
				return;
			this.held = false;
			try { File.Delete(this.path); } catch (IOException) { }
		}

		private bool OwnerIsAlive()
		{
			try
			{
				int processId;
				if (!int.TryParse(File.ReadAllText(this.path), out processId))
					return true; // being written just now
				return !Process.GetProcessById(processId).HasExited;
			}
			catch (ArgumentException)
			{
				return false;
			}
			catch (IOException)
			{
				return true;
			}
		}
	}
}
