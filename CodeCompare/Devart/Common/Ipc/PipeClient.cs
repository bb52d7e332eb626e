/*
 * Sends commands to another process's named pipe and waits for a 4-byte reply, and lists the pipes
 * that carry this adapter's prefix. Send first probes the pipe through NamedPipeDoesNotExist, then
 * connects, serializes the command through the adapter and reads the reply with TimeoutReader.
 * Each failure becomes the adapter's timeout or failed result rather than an exception. IsAlive is
 * a Send of the adapter's ping command with a limit of 1000 ms.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Threading;


namespace Devart.Common.Ipc {

public class PipeClient<TCommand, TResult>
  where TCommand : struct
  where TResult : struct
{

  private readonly IIpcAdapter<TCommand, TResult> fIpcAdapter;

  public PipeClient(IIpcAdapter<TCommand, TResult> ipcAdapter) {
    fIpcAdapter = ipcAdapter;
  }

  #region "Methods"

  public bool IsAlive(PipeIdentifier pipeIdentifier) {
    if (pipeIdentifier == null)
      return false;

    // Only a reply equal to the adapter's processed result counts as alive, so timeouts and
    // failures give false.
    return Send(
      pipeIdentifier,
      fIpcAdapter.GetPingCommand(),
      1000,
      false).Equals(fIpcAdapter.GetProcessedResult());
  }

  public List<PipeIdentifier> GetPipeIdentifiers(params ListenerType[] listenerTypes) {
    var identifiers = new List<PipeIdentifier>();

    // Lists the pipe namespace directly and matches any name containing the prefix. Parse then
    // keeps only names whose first dot-separated part equals it.
    var files = FastDirectoryEnumerator.GetFiles(@"\\.\Pipe\", "*" + fIpcAdapter.GetPipePrefix() + "*", SearchOption.TopDirectoryOnly);
    foreach (var file in files) {
      var id = PipeIdentifier.Parse(fIpcAdapter.GetPipePrefix(), file.Name);
      if (id != null) {
        // A null listenerTypes admits every type, but a call with no arguments passes an empty
        // array through params, which admits none.
        if ((listenerTypes == null) || Array.IndexOf(listenerTypes, id.ListenerType) >= 0)
          identifiers.Add(id);
      }
    }
    return identifiers;
  }

  public bool NamedPipeDoesNotExist(string pipeName, int timeout) {
    // Two attempts with a 100 ms pause between them, and each WaitNamedPipe may itself wait up to
    // timeout milliseconds.
    var tryCountdown = 2;
    var fullPipeName = Path.GetFullPath(@"\\.\pipe\" + pipeName);

    while (true) {
      try {
        // When WaitNamedPipe succeeds nothing returns here, so the loop still makes its second
        // attempt and then returns false, meaning the pipe exists.
        if (!UnsafeNativeMethods.WaitNamedPipe(fullPipeName, timeout)) {
          // Any error other than the two checked below, such as a wait that timed out, means the
          // pipe exists but is busy, so the loop tries again.
          var lastWin32Error = Marshal.GetLastWin32Error();

          if (lastWin32Error == 0) // ERROR_SUCCESS
            return true;

          if (lastWin32Error == 2) // ERROR_FILE_NOT_FOUND
            return true;
        }
      } catch (Exception ex) {
        Tracer.WriteError(ex);
        // A failing native call counts as a missing pipe, so Send gives up with the timeout
        // result.
        return true;
      }

      tryCountdown--;
      if (tryCountdown == 0)
        break;

      Thread.Sleep(100);
    }

    return false;
  }

  public TResult Send(
    PipeIdentifier pipeIdentifier,
    TCommand command,
    int timeOut,
    bool allowSetForeground
  ) {
    if (pipeIdentifier == null)
      throw new ArgumentNullException("pipeIdentifier");

    try {
      using (var pipeClient = new NamedPipeClientStream(".", pipeIdentifier.PipeName, PipeDirection.InOut, PipeOptions.None, System.Security.Principal.TokenImpersonationLevel.Impersonation)) {
        Tracer.WriteInfo("Send(). Connecting");

        // A timeout of zero or less skips the probe and goes straight to Connect with that value.
        if ((timeOut > 0) && NamedPipeDoesNotExist(pipeIdentifier.PipeName, timeOut))
          return fIpcAdapter.GetTimeoutResult();

        try {
          pipeClient.Connect(timeOut);
        } catch {
          // Any connect failure, a timeout included, is reported as the adapter's timeout result.
          return fIpcAdapter.GetTimeoutResult();
        }
        Tracer.WriteInfo("Connected. Sending message");

        if (allowSetForeground)
          UnsafeNativeMethods.AllowSetForegroundWindow((uint)pipeIdentifier.ProcessId);

        fIpcAdapter.SerializeCommand(pipeClient, ref command);

        Tracer.WriteInfo("Message was sent. Command = " + fIpcAdapter.GetCommandName(ref command));

        var buffer = new byte[4];
        // The reply is a fixed 4-byte int, and TimeoutReader returns false if fewer bytes arrive
        // within timeOut.
        var readResult = TimeoutReader.Read(pipeClient, buffer, 0, 4, timeOut);

        // The buffer is decoded even after a failed read, when it may hold zeros or part of a
        // value. The return below then puts the timeout result in its place.
        var result = fIpcAdapter.IntToResult(BitConverter.ToInt32(buffer, 0));
        Tracer.WriteInfo("Connection sucessfull. Result = " + result.ToString());

        return readResult ? result : fIpcAdapter.GetTimeoutResult();
      }
    } catch {
    }

    // Reached only when something inside the outer try threw, such as the stream constructor,
    // serialization or the read.
    return fIpcAdapter.GetFailedResult();
  }
  #endregion

  /// <summary>
  /// Puts a time limit on a pipe read: a helper thread starts an asynchronous read and waits on an
  /// event that the read callback sets.
  /// </summary>
  public class TimeoutReader {

    NamedPipeClientStream fPipeClient;
    byte[] fBuffer;
    int fOffset, fCount, fTimeout;
    private Thread fThread;
    private bool fReadResult = false;
    private int fBytesRead;
    private EventWaitHandle fWaitHandle;
    private object fSyncKey = new object();

    private TimeoutReader() { }

    public static bool Read(NamedPipeClientStream pipeClient, byte[] buffer, int offset, int count, int timeout) {
      if (timeout < 0) {
        // A negative timeout reads synchronously with no limit, and a short read returns false.
        return pipeClient.Read(buffer, offset, count) == count;
      } else {
        var reader = new TimeoutReader {
          fPipeClient = pipeClient,
          fBuffer = buffer,
          fOffset = offset,
          fCount = count,
          fTimeout = timeout
        };
        reader.fThread = new Thread(reader.DoRead);
        reader.fThread.Start();
        // Join keeps Read synchronous for the caller, since the helper thread only hosts the wait.
        reader.fThread.Join();
        return reader.fReadResult;
      }
    }

    private void ReadComplete(IAsyncResult result) {
      var bytesRead = 0;
      try {
        bytesRead = fPipeClient.EndRead(result);
      } catch {
      }

      // The lock orders this against DoRead's cleanup. If DoRead has already closed and cleared
      // the handle, a late callback only records the count.
      lock (fSyncKey) {
        fBytesRead = bytesRead;
        if (fWaitHandle != null)
          fWaitHandle.Set();
      }
    }

    private void DoRead() {
      fWaitHandle = new ManualResetEvent(false);
      try {
        fPipeClient.BeginRead(fBuffer, fOffset, fCount, ReadComplete, null);
        // WaitOne returns false when the timeout passes before ReadComplete sets the event.
        fReadResult = fWaitHandle.WaitOne(fTimeout, false);
        lock (fSyncKey) {
          // A finished read must also have delivered all fCount bytes. For example, 2 of 4 bytes,
          // or 0 after a failed EndRead, gives false.
          fReadResult = fReadResult && (fBytesRead == fCount);
        }
      } catch {
      }

      lock (fSyncKey) {
        fWaitHandle.Close();
        fWaitHandle = null;
      }
    }

  }

}

} // namespace
