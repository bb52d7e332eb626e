using System;
using System.Diagnostics;
using System.IO;
using System.Threading;


namespace Devart.Common.Ipc {

/// <summary>
/// A machine-wide lock shared by name between processes: a lock file in the temp folder, created
/// exclusively and holding the owner's process id. A file left by a process that has exited does
/// not count. Release may be called when the lock is not held.
/// </summary>
public sealed class NamedLock
{

  private const int DefaultTimeout = 30000;
  private readonly string fPath;
  private bool fHeld;

  public NamedLock(string name) {
    fPath = Path.Combine(Path.GetTempPath(), name + ".lock");
  }

  /// <summary>
  /// Waits for the lock; false when it could not be taken in time.
  /// </summary>
  public bool WaitOne() {
    return WaitOne(DefaultTimeout);
  }

  public bool WaitOne(int timeout) {
    int start = Environment.TickCount;
    while (true) {
      try {
        using (var stream = new FileStream(fPath, FileMode.CreateNew, FileAccess.Write))
        using (var writer = new StreamWriter(stream))
          writer.Write(Process.GetCurrentProcess().Id);
        fHeld = true;
        return true;
      } catch (IOException) {
        if (!OwnerIsAlive()) {
          try { File.Delete(fPath); } catch (IOException) { }
          continue;
        }
      }
      if (Environment.TickCount - start >= timeout)
        return false;
      Thread.Sleep(50);
    }
  }

  public void Release() {
    if (!fHeld)
      return;
    fHeld = false;
    try { File.Delete(fPath); } catch (IOException) { }
  }

  private bool OwnerIsAlive() {
    try {
      int processId;
      // A file still being written has no id yet; its owner is alive.
      if (!int.TryParse(File.ReadAllText(fPath), out processId))
        return true;
      return !Process.GetProcessById(processId).HasExited;
    } catch (ArgumentException) {
      return false;
    } catch (IOException) {
      return true;
    }
  }

}

} // namespace
