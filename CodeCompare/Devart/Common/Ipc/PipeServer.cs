/*
 * Serves one named pipe with worker threads. Each worker accepts a connection, reads one command
 * and writes back a 4-byte result. Start creates the identifier once and launches the first
 * worker. A worker that takes a connection calls AddServerThread, which starts another worker only
 * if no worker is counted as waiting. fActiveServersCount is that count of waiting workers. Stop
 * sets fStopWork and then connects once per waiting worker, so each blocked WaitForConnection
 * returns and its worker exits. Commands other than ping go through the adapter's SafeInvoke to
 * the IpcCommandReceived handlers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Security.Principal;
using System.Threading;


namespace Devart.Common.Ipc {

public class PipeServer<TCommand, TResult>
  where TCommand : struct
  where TResult : struct
{

  private readonly IIpcAdapter<TCommand, TResult> fIpcAdapter;

  private PipeIdentifier fReceivePipeIdentifier;
  /// <summary>
  /// Holds the started worker threads, and Stop clears it without joining them.
  /// </summary>
  private readonly List<Thread> fThread = new List<Thread>();
  /// <summary>
  /// Starts as true, so IsActive stays false until Start runs.
  /// </summary>
  private volatile bool fStopWork = true;
  /// <summary>
  /// Counts workers waiting for a connection; a worker is left out of the count while it handles a
  /// client.
  /// </summary>
  private volatile int fActiveServersCount;
  private object fSyncObj = new object();
  private IpcCommandEventHandler<TCommand, TResult> fIpcCommandReceived;

  public PipeServer(IIpcAdapter<TCommand, TResult> ipcAdapter) {
    fIpcAdapter = ipcAdapter;
  }

  public event IpcCommandEventHandler<TCommand, TResult> IpcCommandReceived {
    add { fIpcCommandReceived += value; }
    remove { fIpcCommandReceived -= value; }
  }

  public bool IsActive {
    get { return !fStopWork; }
  }

  public PipeIdentifier PipeIdentifier {
    get { return fReceivePipeIdentifier; }
  }

  public void PipeWorker() {
    // The count is updated with interlocked operations so concurrent workers keep it exact.
    Interlocked.Increment(ref fActiveServersCount);
    try {
      var pipeSecurity = new PipeSecurity();
      // Users may read and write data. The current user, the creator owner and
      // LocalSystem get full control. A rule that fails to build is skipped.
      AddPipeAccessRule(pipeSecurity, WellKnownSidType.BuiltinUsersSid, PipeAccessRights.ReadData | PipeAccessRights.WriteData | PipeAccessRights.ReadAttributes | PipeAccessRights.WriteAttributes | PipeAccessRights.ReadExtendedAttributes | PipeAccessRights.WriteExtendedAttributes | PipeAccessRights.ReadPermissions);
      try {
        pipeSecurity.AddAccessRule(new PipeAccessRule(WindowsIdentity.GetCurrent().User, PipeAccessRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
      } catch {
      }
      AddPipeAccessRule(pipeSecurity, WellKnownSidType.CreatorOwnerSid, PipeAccessRights.FullControl);
      AddPipeAccessRule(pipeSecurity, WellKnownSidType.LocalSystemSid, PipeAccessRights.FullControl);

      // Stops the waiting message from repeating, and stays true after a ping so that pings
      // produce no log lines.
      var log = false;
      while (!fStopWork) {
        try {
          // Each pass of the loop makes a new server instance, so a connection carries exactly one
          // command and one reply.
          using (var pipeServer = new NamedPipeServerStream(
            fReceivePipeIdentifier.PipeName,
            PipeDirection.InOut,
            NamedPipeServerStream.MaxAllowedServerInstances,
            PipeTransmissionMode.Byte,
            PipeOptions.None,
            0, 
            0, 
            null, // Mono's pipes are sockets and take no ACL (pipeSecurity) nor extra rights
            HandleInheritability.None,
            0))
          {
            if (!log) {
              Tracer.WriteInfo("Pipe worker waiting for connection. Pipe identificator: " + fReceivePipeIdentifier);
              log = true;
            }

            pipeServer.WaitForConnection();

            // Stop's wake-up connections land here and end the worker without a reply, and the
            // outer finally still lowers the count.
            if (fStopWork)
              return;

            // While it handles this client the worker no longer counts as waiting. For example,
            // with one worker the count goes from 1 to 0, and AddServerThread below starts a
            // replacement.
            Interlocked.Decrement(ref fActiveServersCount);
            try {
              log = false;
              AddServerThread();

              var command = new TCommand();
              fIpcAdapter.DeserializeCommand(pipeServer, ref command);

              var isPingCommand = fIpcAdapter.IsPingCommand(ref command);
              if(!isPingCommand)
                Tracer.WriteInfo("Received:" + fIpcAdapter.GetCommandName(ref command));
              else 
                log = true;

              TResult result;
              // A ping is answered directly with the processed result and never reaches the event
              // handlers.
              if (fIpcAdapter.IsPingCommand(ref command)) {
                result = fIpcAdapter.GetProcessedResult();
              } else {
                // SafeInvoke returns an object, and anything that is not a TResult is answered
                // with the failed result.
                var r = fIpcAdapter.SafeInvoke(new Func<TCommand, TResult>(OnIpcCommandReceived), command);
                if (r is TResult)
                  result = (TResult)r;
                else
                  result = fIpcAdapter.GetFailedResult();
              }

              // The result goes out as the 4 bytes of an Int32, which PipeClient.Send reads back
              // with BitConverter.ToInt32.
              var ret = BitConverter.GetBytes(fIpcAdapter.ResultToInt(result));
              pipeServer.Write(ret, 0, 4);
              if (!isPingCommand)
                Tracer.WriteInfo("Command processed. Result=" + result.ToString());
            } finally {
              // The worker counts as waiting again before the next pass opens a new instance.
              Interlocked.Increment(ref fActiveServersCount);
            }
          }
        } catch {
        }
      }
    } finally {
      // Balances the increment made on entry, so a worker that has exited no longer counts.
      Interlocked.Decrement(ref fActiveServersCount);
    }
  }

  private void AddPipeAccessRule(PipeSecurity sec, WellKnownSidType aType, PipeAccessRights aAccessRight) {
    try {
      sec.AddAccessRule(
        new PipeAccessRule(
          new SecurityIdentifier(aType, null),
          aAccessRight,
          System.Security.AccessControl.AccessControlType.Allow
        )
      );
    } catch { 
    }
  }

  public PipeIdentifier Start(ListenerType listenerType) {
    // The identifier is created only once, and later calls reuse it even when they pass a
    // different listenerType.
    if (fReceivePipeIdentifier == null)
      fReceivePipeIdentifier = PipeIdentifier.Create(fIpcAdapter.GetPipePrefix(), listenerType);

    if (!IsActive) {
      Tracer.WriteInfo("Pipe server is started. Pipe identificator: " + fReceivePipeIdentifier);
      fStopWork = false;
      AddServerThread();
    }
    return fReceivePipeIdentifier;
  }

  public void Stop() {
    if (IsActive) {
      Tracer.WriteInfo("Stop: Pipe identificator: " + fReceivePipeIdentifier);
      fStopWork = true;

      lock (fSyncObj) {
        fThread.Clear();

        // Takes the number of waiting workers at this moment and makes one connection per worker
        // to wake it. The 200 ms connect limit keeps Stop from blocking when no instance is
        // waiting.
        var count = fActiveServersCount;
        while (count-- > 0) {
          var pipeClient = new NamedPipeClientStream(".", fReceivePipeIdentifier.PipeName, PipeDirection.InOut, PipeOptions.None);
          try {
            pipeClient.Connect(200);
          } catch {
          } finally {
            pipeClient.Dispose();
          }
        }
      }
    }
  }

  private void AddServerThread() {
    lock (fSyncObj) {
      // A new worker starts only when none is counted as waiting.
      if (fActiveServersCount == 0) {
        var thread = new Thread(PipeWorker) {
          Name = "AppCloseDetector " + fReceivePipeIdentifier,
          IsBackground = true
        };

        fThread.Add(thread);
        thread.Start();
      }
    }
  }

  private TResult OnIpcCommandReceived(TCommand command) {
    // With no subscribers the client gets the failed result. Otherwise handlers may set
    // eventArgs.Result, and the value it holds after they return is sent back.
    if (fIpcCommandReceived != null) {
      var eventArgs = new IpcCommandEventArgs<TCommand, TResult>(command);
      fIpcCommandReceived(null, eventArgs);
      return eventArgs.Result;
    }

    return fIpcAdapter.GetFailedResult();
  }

}

} // namespace
