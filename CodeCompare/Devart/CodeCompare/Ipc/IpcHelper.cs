/*
 * Runs incoming compare commands against the file or folder compare services and reports back to
 * the sender. When the command names a listener and asks to wait, the reply is deferred to a close
 * handler that sends FinishWait with the result file path when the comparison closes. Otherwise,
 * or when comparison fails, FinishWait is sent right away with Processed or Failed.
 */
using Devart.Shell.Compare;

namespace Devart.CodeCompare.Ipc
{
  public static class IpcHelper
  {
    public static void CompareFiles(IpcCommand command, IFileCompareService fileCompareService)
    {
      IpcCommand message = command;
      CodeCompareCloseHandler closeHandler = null;
      if (message.Listener != null && message.ShouldWait)
      {
        closeHandler = (sender, args) =>
        {
          IPCService.Instance.Send(message.Listener, new IpcCommand(IpcCommandType.FinishWait, args.ResultFilePath), 5000);
        };
      }

      bool IsCompared = fileCompareService.Compare(closeHandler, message.SourceControl, message.Layout, message.NoActivate, message.Items);
      if (message.Listener != null)
      {
        if (!IsCompared || !message.ShouldWait)
          IPCService.Instance.Send(message.Listener, new IpcCommand(IpcCommandType.FinishWait, IsCompared ? IpcResult.Processed : IpcResult.Failed), 5000);
      }
    }

    public static void CompareFolders(IpcCommand command, IFolderCompareService folderCompareService)
    {
      IpcCommand message = command;
      CodeCompareCloseHandler closeHandler = null;
      if (message.Listener != null && message.ShouldWait)
      {
        closeHandler = (sender, args) =>
        {
          IPCService.Instance.Send(message.Listener, new IpcCommand(IpcCommandType.FinishWait, args.ResultFilePath), 5000);
        };
      }

      // Needs at least two items; the first two give the left and right folders and their titles.
      bool IsCompared = folderCompareService.Compare(closeHandler, message.Items[0].FileName, message.Items[1].FileName, message.Items[0].Title, message.Items[1].Title);
      if (message.Listener != null)
      {
        if (!IsCompared || !message.ShouldWait)
          IPCService.Instance.Send(message.Listener, new IpcCommand(IpcCommandType.FinishWait, IsCompared ? IpcResult.Processed : IpcResult.Failed), 5000);
      }
    }

    public static void ProcessCommand(IpcCommand command)
    {
      // Does not run the command here; hands it to IPCService's PostSelfCallMessage.
      IPCService.Instance.PostSelfCallMessage(command);
    }
  }
}
