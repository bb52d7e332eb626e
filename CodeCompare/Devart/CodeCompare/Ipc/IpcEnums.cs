using System;

namespace Devart.CodeCompare.Ipc
{
  /// <devdoc>
  /// Enum contains all IPC command type.
  /// </devdoc>
  public enum IpcCommandType
  {
    /// <devdoc>
    /// Ping command that only returns info about running application. If application is exiting or was not run, command returns IpcResult.Failed value.
    /// </devdoc>
    Ping,

    /// <devdoc>
    /// Command that used to know whether application supports compare or not and file is able to compare.
    /// </devdoc>
    FileSupported,

    /// <devdoc>
    /// Command that starts files compare.
    /// </devdoc>
    FileCompare,

    /// <devdoc>
    /// Command that starts folders compare.
    /// </devdoc>
    FolderCompare,

    /// <devdoc>
    /// Command that used to interrupt a wait process.
    /// </devdoc>
    FinishWait,

    /// <devdoc>
    /// In VS, edit recommended environment
    /// </devdoc>
    RecommendedEnvSet,

    /// <devdoc>
    /// This command is used to tell standalone app to use binary quick comparison before loading arguments.
    /// Use it if app is already running.
    /// (mostly, when close handler is set to save results)
    /// </devdoc>
    UseBinaryQuickComparisonBeforeOpen,

    /// <devdoc>
    /// Activates main compare window.
    /// </devdoc>
    Activate,
  }
  
  /// <devdoc>
  /// Enum contains result codes of operation attempt.
  /// </devdoc>
  public enum IpcResult
  {
    /// <devdoc>
    /// SUCCESS: IpcResult.
    /// </devdoc>
    Ok = 0,

    /// <devdoc>
    /// FAILURE: IpcResult.
    /// </devdoc>
    NotSupported = 1,

    /// <devdoc>
    /// SUCCESS: If command is FileSupported - file supported, else if command is IpcResult.FileSupported, result says that command was run.
    /// </devdoc>
    Processed = 2,

    /// <devdoc>
    /// FAILURE: IpcResult.
    /// </devdoc>
    Failed = 3,

    /// <devdoc>
    /// FAILURE: IpcResult.
    /// </devdoc>
    FailedWithException = 4,

    /// <devdoc>
    /// FAILURE: IpcResult.
    /// </devdoc>
    Timeout = 5,

    /// <devdoc>
    /// FAILURE: IpcResult.
    /// </devdoc>
    NoWindow = 6,


    /// <summary>
    /// Specifies that first file should be copied before comparison.
    /// </summary>
    File1ShouldBeCopied = 0x0100,

    /// <summary>
    /// Specifies that second file should be copied before comparison.
    /// </summary>
    File2ShouldBeCopied = 0x0200,

    /// <summary>
    /// Specifies that third file should be copied before comparison.
    /// </summary>
    File3ShouldBeCopied = 0x0400,

    /// <summary>
    /// Specifies that fourth file should be copied before comparison.
    /// </summary>
    File4ShouldBeCopied = 0x0800,

    /// <summary>
    /// Specifies that first file needs only to be opened in environment.
    /// </summary>
    File1InProject = 0x1000,

    /// <summary>
    /// Specifies that second file needs only to be opened in environment.
    /// </summary>
    File2InProject = 0x2000,

    /// <summary>
    /// Specifies that third file needs only to be opened in environment.
    /// </summary>
    File3InProject = 0x4000,

    /// <summary>
    /// Specifies that fourth file needs only to be opened in environment.
    /// </summary>
    File4InProject = 0x8000,


    FilesShouldBeCopied = File1ShouldBeCopied | File2ShouldBeCopied | File3ShouldBeCopied | File4ShouldBeCopied,

    FilesInProject = File1InProject | File2InProject | File3InProject | File4InProject,

    /// <summary>
    /// Covers every per-file flag. Any bit outside it is a failure code, which EstimateProcess
    /// scores as 0.
    /// </summary>
    FileSupportMask = 0xff00,
  }
}
