/*
 * Lets a process listen for commands from other processes, send commands to them and queue
 * commands to itself, using one pipe server and one pipe client that share an adapter.
 * InitializeListener starts the server and passes each command it receives on to
 * IpcCommandReceived. It also stops the server when the adapter's app close listener reports that
 * the main window was destroyed. Send goes straight to the client, while PostSelfCallMessage goes
 * through the adapter's BeginInvoke and later raises SelfCallCommandReceived. GetActiveListeners
 * finds peers by their pipe names and drops those whose process is gone.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;


namespace Devart.Common.Ipc {

[CLSCompliant(true)]
public abstract class IPCServiceBase<TCommand, TResult>
  where TCommand : struct
  where TResult : struct
{

  public readonly PipeServer<TCommand, TResult> PipeServer;
  public readonly PipeClient<TCommand, TResult> PipeClient;

  internal readonly IIpcAdapter<TCommand, TResult> fIpcAdapter;

  public IPCServiceBase(IIpcAdapter<TCommand, TResult> ipcAdapter) {
    fIpcAdapter = ipcAdapter;

    PipeServer = new PipeServer<TCommand, TResult>(ipcAdapter);
    PipeClient = new PipeClient<TCommand, TResult>(ipcAdapter);
  }

  #region "Events"

  public event IpcCommandEventHandler<TCommand, TResult> IpcCommandReceived;
  public event IpcCommandEventHandler<TCommand, TResult> SelfCallCommandReceived;

  #endregion

  #region "Methods"

  public PipeIdentifier Listener {
    get {
      // Gives null once the server is stopped, so callers can test for an active listener without
      // touching PipeServer.
      return PipeServer.IsActive ? PipeServer.PipeIdentifier : null;
    }
  }

  public PipeIdentifier InitializeListener(ListenerType listenerType) {
    PipeServer.Start(listenerType);
    // The subscription comes after Start, and the identifier returned below is the one Start
    // created or reused.
    PipeServer.IpcCommandReceived += OnIpcCommandReceived;

    var appCloseListener = fIpcAdapter.GetAppCloseListener();
    appCloseListener.InitializeListener();
    // OnListenerDestroy removes itself and stops the server, so the listener lives only as long as
    // the main window.
    appCloseListener.MainWindowDestroy += OnListenerDestroy;

    return PipeServer.PipeIdentifier;
  }

  public void FinalizeListener() {
    PipeServer.Stop();
  }

  public bool Send(PipeIdentifier pipeIdentifier, TCommand command, TResult expected, int timeOut) {
    // Passes allowSetForeground as true, so the target may take focus. A timeout or failed result
    // counts as success only if the adapter finds it equal to expected.
    return fIpcAdapter.AreResultsEqual(Send(pipeIdentifier, command, timeOut, true) , expected);
  }

  public TResult Send(PipeIdentifier pipeIdentifier, TCommand command, int timeOut) {
    return Send(pipeIdentifier, command, timeOut, false);
  }

  public TResult Send(PipeIdentifier pipeIdentifier, TCommand command, int timeOut, bool allowSetForeground) {
    return PipeClient.Send(pipeIdentifier, command, timeOut, allowSetForeground);
  }

  public void PostSelfCallMessage(TCommand command) {
    // Nothing is handled here: BeginInvoke schedules OnSelfCallCommandReceived, which raises
    // SelfCallCommandReceived with new event args whose Result is then ignored.
    fIpcAdapter.BeginInvoke(new Action<TCommand>(OnSelfCallCommandReceived), command);
  }

  public List<PipeIdentifier> GetActiveListeners() {
    var listeners = PipeClient.GetPipeIdentifiers(new[] { ListenerType.Standalone, ListenerType.VisualStudio });
    // Drops identifiers whose process cannot be found or whose main window the adapter reports as
    // dead, so stale pipe names are not returned.
    listeners.RemoveAll(IsProcessExited);

    return listeners;
  }

  private bool IsProcessExited(PipeIdentifier id) {
    if (id != null) {
      try {
        var proc = Process.GetProcessById(id.ProcessId);
        if (proc != null)
          return !fIpcAdapter.GetAppCloseListener().IsMainWindowAlive(proc);
      } catch { }
    }

    // A null id, a lookup that throws (for example because no process has that id) and a dead main
    // window all count as exited.
    return true;
  }

  private void OnIpcCommandReceived(object sender, IpcCommandEventArgs<TCommand, TResult> destroyEventArgs) {
    // The sender is passed as null. Handler exceptions are logged and swallowed, so the pipe
    // server still reads eventArgs.Result afterwards and replies.
    try {
      if (IpcCommandReceived != null)
        IpcCommandReceived(null, destroyEventArgs);
    } catch (Exception ex) {
      Tracer.WriteError(ex);
    }
  }

  private void OnSelfCallCommandReceived(TCommand command) {
    if (SelfCallCommandReceived != null) {
      var eventArgs = new IpcCommandEventArgs<TCommand, TResult>(command);
      SelfCallCommandReceived(null, eventArgs);
    }
  }

  private void OnListenerDestroy(Object sender, EventArgs e) {
    fIpcAdapter.GetAppCloseListener().MainWindowDestroy -= OnListenerDestroy;
    FinalizeListener();
  }

  #endregion

}


} // namespace
