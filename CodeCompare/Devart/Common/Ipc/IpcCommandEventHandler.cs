/*
 * Signature of handlers that receive an IPC command and set its result.
 */
using System;


namespace Devart.Common.Ipc {

public delegate void IpcCommandEventHandler<TCommand, TResult>(object sender, IpcCommandEventArgs<TCommand, TResult> e)
  where TCommand : struct
  where TResult : struct;

} // namespace
