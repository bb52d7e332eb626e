using System;


namespace Devart.Common.Ipc {

/// <summary>
/// Kind of process behind a pipe; its number is the second part of the pipe name.
/// </summary>
public enum ListenerType {
  Standalone,
  VisualStudio,
  Client,
  Pipe
}

} // namespace
