using System;
using System.Diagnostics;
using System.Windows.Forms;


namespace Devart.Common.Ipc {

/// <summary>
/// Tells when the application's main window (its first WinForms form) is destroyed. A process
/// without a window (the launcher) never raises MainWindowDestroy.
/// </summary>
public abstract class AppCloseListenerBase
{

  private Form fMainWindow;

  public event EventHandler MainWindowDestroy;

  public IntPtr MainWindowHandle {
    get {
      // The process's main window comes first: in a host whose main window is no WinForms form
      // (Visual Studio, for its packages) a package's dialog is not the main window.
      IntPtr handle = Process.GetCurrentProcess().MainWindowHandle;
      var mainWindow = MainWindow;
      return handle != IntPtr.Zero || mainWindow == null || !mainWindow.IsHandleCreated ? handle : mainWindow.Handle;
    }
  }

  public bool HasMainWindow {
    get { return MainWindowHandle != IntPtr.Zero; }
  }

  /// <summary>
  /// Starts watching the main window; if it is not open yet, the first idle moment after it
  /// opens.
  /// </summary>
  public void InitializeListener() {
    if (MainWindow == null)
      Application.Idle += OnApplicationIdle;
  }

  /// <summary>
  /// The window of another process can't be seen here; a process that is still running counts
  /// as having it.
  /// </summary>
  public virtual bool IsMainWindowAlive(Process process) {
    try {
      return !process.HasExited;
    } catch (InvalidOperationException) {
      return false;
    }
  }

  private Form MainWindow {
    get {
      if (fMainWindow == null && Application.OpenForms.Count > 0) {
        fMainWindow = Application.OpenForms[0];
        fMainWindow.HandleDestroyed += OnMainWindowDestroyed;
      }
      return fMainWindow;
    }
  }

  private void OnApplicationIdle(object sender, EventArgs e) {
    if (MainWindow != null)
      Application.Idle -= OnApplicationIdle;
  }

  private void OnMainWindowDestroyed(object sender, EventArgs e) {
    if (!fMainWindow.RecreatingHandle)
      RaiseMainWindowDestroy();
  }

  protected void RaiseMainWindowDestroy() {
    if (MainWindowDestroy != null)
      MainWindowDestroy(this, EventArgs.Empty);
  }

}

} // namespace
