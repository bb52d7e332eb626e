/*
 * Lets the base compare executor run without searching for or listening to another handler. The
 * searcher always reports a ready handler that points at this process's own IPC listener. Each
 * comparison command goes to IpcHelper.ProcessCommand when the matching compare service is
 * registered. The IpcResult tells the base executor whether the command was processed or failed.
 */
using CodeCompareCmd;
using Devart.CodeCompare.Ipc;
using Devart.Common.Ipc;
using Devart.Shell;
using Devart.Shell.Compare;

internal sealed class ComparePipeExecutor : CompareExecutor
{
    public ComparePipeExecutor()
    {
    }

    protected override bool NeedToCreateListener
    {
        get
        {
            return false;
        }
    }

    protected override IHandlerSearcher GetHandlerSearcher(bool useExisting)
    {
        return new AlwaysFoundHandlerSearcher();
    }

    protected override bool IsNeedToProcessComparison()
    {
        return true;
    }

    protected override IpcResult SendFileComparisonCommand(IpcCommand command)
    {
        // The service is only checked for presence and never used. With no file compare service
        // registered, the command is not run and Failed is returned.
        if (ServiceManager.TryGetService<IFileCompareService>() != null)
        {
            IpcHelper.ProcessCommand(command);
            return IpcResult.Processed;
        }
        return IpcResult.Failed;
    }

    protected override IpcResult SendFolderComparisonCommand(IpcCommand command)
    {
        // Same rule as the file case, gated on the folder compare service instead.
        if (ServiceManager.TryGetService<IFolderCompareService>() != null)
        {
            IpcHelper.ProcessCommand(command);
            return IpcResult.Processed;
        }
        return IpcResult.Failed;
    }

    /// <summary>
    /// Always reports a found, non-updating and ready handler, so the wait flag passed to
    /// IsHanlderReady has no effect.
    /// </summary>
    private sealed class AlwaysFoundHandlerSearcher : IHandlerSearcher
    {
        public AlwaysFoundHandlerSearcher()
        {
        }

        public bool IsHandlerFound
        {
            get
            {
                return true;
            }
        }

        public bool IsFoundHandlerUpdating
        {
            get
            {
                return false;
            }
        }

        public PipeIdentifier FoundHandler
        {
            get
            {
                return IPCService.Instance.Listener;
            }
        }

        public bool IsHanlderReady(bool wait)
        {
            return true;
        }
    }
}
