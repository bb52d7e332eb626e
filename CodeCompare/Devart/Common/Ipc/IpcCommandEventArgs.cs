using System;


namespace Devart.Common.Ipc {

/// <summary>
/// A received command; handlers leave their answer in Result.
/// </summary>
public class IpcCommandEventArgs<TCommand, TResult> : EventArgs
  where TCommand : struct
  where TResult : struct
{
  public IpcCommandEventArgs(TCommand command) {
    Command = command;
  }

  public TCommand Command { get; private set; }

  public TResult Result { get; set; }
}

} // namespace
