/*
 * Declares the hooks a generic pipe server and client need for one command and result pair: fixed
 * results, calls onto another thread, command serialization, pipe naming, integer conversion of
 * results, ping commands and the close listener.
 */
using System;
using System.IO;


namespace Devart.Common.Ipc {

/// <summary>
/// What the generic pipe server and client need to know about one command/result pair.
/// </summary>
public interface IIpcAdapter<TCommand, TResult>
  where TCommand : struct
  where TResult : struct
{
  TResult GetProcessedResult();
  TResult GetFailedResult();
  TResult GetTimeoutResult();
  bool AreResultsEqual(TResult result1, TResult result2);

  object SafeInvoke(Delegate method, params object[] args);
  void BeginInvoke(Delegate method, params object[] args);

  /// <summary>
  /// The command is a ref struct, so deserializing fills the caller's value in place rather than
  /// returning one.
  /// </summary>
  void SerializeCommand(Stream stream, ref TCommand command);
  void DeserializeCommand(Stream stream, ref TCommand command);

  string GetPipePrefix();
  int ResultToInt(TResult result);
  TResult IntToResult(int value);

  bool IsPingCommand(ref TCommand command);
  TCommand GetPingCommand();
  string GetCommandName(ref TCommand command);

  AppCloseListenerBase GetAppCloseListener();
}

} // namespace
