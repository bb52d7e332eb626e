/*
 * A Visual Studio package that loads in the background at startup and serves compare requests
 * arriving over IPC. The constructor starts tracing and hooks main-window destruction to finish
 * the trace. InitializeAsync then switches to the main thread, marks it for SafeInvoker, and stops
 * early in hidden mode. Otherwise it starts the IPC listener, subscribes both command handlers and
 * runs the registry integration check. IpcCommandReceived answers external requests: it reports
 * per-file flags for FileSupported and passes compare commands to IpcHelper when the matching
 * service exists. SelfCallCommandReceived runs compares directly. Both handlers report exceptions
 * and answer Failed.
 */
using Devart.CodeCompare.Ipc;
using Microsoft;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Threading;
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Devart.CodeCompare.Vs;
using System.IO;
using Devart.Shell.Compare;
using Devart.Common;
using Devart.Common.Ipc;

namespace Devart.CodeCompare.Ipc.Vs
{
    //This attribute tells to VS to load package on startup
    [ProvideAutoLoad("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}", PackageAutoLoadFlags.BackgroundLoad)]
    [PackageRegistration(UseManagedResourcesOnly = true, AllowsBackgroundLoading = true)]
    [Guid(GuidList.GuidVsCodeCompareIpcPackageString)]
    [ProvideMenuResource("Menus.ctmenu", 1)]
    public sealed class VsCodeCompareIpcPackage : AsyncPackage
    {
        private static VsCodeCompareIpcPackage instance;

        /// <summary>
        /// Runs before InitializeAsync and also in hidden mode, so tracing and the shutdown hook
        /// are set up even when IPC is not.
        /// </summary>
        public VsCodeCompareIpcPackage()
        {
            Tracer.Initialize(ProductPaths.UserAppDataFolder);
            Tracer.WriteInfo("Package VsCodeCompareIpcPackage started");
            AppCloseListener appCloseListener = AppCloseListener.Instance;
            appCloseListener.MainWindowDestroy += Instance_MainWindowDestroy;
        }

        protected override async Task InitializeAsync(CancellationToken cancellationToken, IProgress<ServiceProgressData> progress)
        {
            // SetCurrentThreadAsMain records the calling thread, so the switch to the UI thread
            // must come first.
            await JoinableTaskFactory.SwitchToMainThreadAsync(cancellationToken);

            SafeInvoker.SetCurrentThreadAsMain();
            
            // In hidden mode the method returns before base initialization and the listener, so no
            // IPC commands are handled.
            if (VsUtils.IsHiddenMode())
                return;

            await base.InitializeAsync(cancellationToken, progress);

            IPCService ipcService = IPCService.Instance;
            ipcService.InitializeListener(ListenerType.VisualStudio);
            ipcService.IpcCommandReceived += IpcCommandReceived;
            ipcService.SelfCallCommandReceived += SelfCallCommandReceived;

            instance = this;

            VCIntegrationHelper.CheckIntegrations();
            Tracer.WriteInfo("Package VsCodeCompareIpcPackage initialized");
        }

        private void Instance_MainWindowDestroy(object sender, EventArgs e)
        {
            Tracer.WriteInfo("Package VsCodeCompareIpcPackage shutdowns");
            Tracer.Finish();
        }

        /// <summary>
        /// Both arrays are indexed by item position, so item 0 maps to the File1 flags; this caps
        /// the per-file answers at four items.
        /// </summary>
        private static readonly IpcResult[] fileShouldBeCopiedFlags = {
            IpcResult.File1ShouldBeCopied, IpcResult.File2ShouldBeCopied, IpcResult.File3ShouldBeCopied, IpcResult.File4ShouldBeCopied };

        private static readonly IpcResult[] fileInProjectFlags = {
            IpcResult.File1InProject, IpcResult.File2InProject, IpcResult.File3InProject, IpcResult.File4InProject };

        private void IpcCommandReceived(object sender, IpcCommandEventArgs<IpcCommand, IpcResult> e)
        {
            AppCloseListener appCloseListener = AppCloseListener.Instance;
            // Answers NoWindow when the main window is gone or the quick start window is showing.
            if (!appCloseListener.HasMainWindow || appCloseListener.FindQuickStartWindow())
            {
                e.Result = IpcResult.NoWindow;
                return;
            }

            try
            {
                // Ok is the base result; FileSupported ORs per-file flags onto it, and other
                // commands overwrite it.
                e.Result = IpcResult.Ok;
                switch (e.Command.CommandType)
                {
                    case IpcCommandType.FileSupported:
                        // With 6 items only the first 4 are checked; with 2 items, 2 are checked.
                        int len = Math.Min(e.Command.Items.Length, fileShouldBeCopiedFlags.Length);
                        IVsSolution2 solution = GetService(typeof(SVsSolution)) as IVsSolution2;
                        for (int i = 0; i < len; i++)
                        {
                            string fileName = e.Command.Items[i].FileName;
                            if (!string.IsNullOrEmpty(fileName))
                            {
                                // The path is made absolute and lowercased before both lookups.
                                string path = Path.GetFullPath(fileName).ToLowerInvariant();
                                // A file not accessible to the solution gets its ShouldBeCopied
                                // flag; only accessible files are checked for project membership,
                                // so a file never gets both flags.
                                if (!VsUtils.IsDocumentAccessible(solution, path))
                                    e.Result |= fileShouldBeCopiedFlags[i];
                                else if (GetDocumentStatus(path) == __VSDOCINPROJECT.DOCINPROJ_DocInProject)
                                    e.Result |= fileInProjectFlags[i];
                            }
                        }
                        break;
                    case IpcCommandType.FileCompare:
                        // The service is fetched only to test availability; ProcessCommand
                        // receives just the command.
                        IFileCompareService fileCompareService = GetService(typeof(VsFileCompareService)) as IFileCompareService;
                        if (fileCompareService != null)
                        {
                            IpcHelper.ProcessCommand(e.Command);
                            e.Result = IpcResult.Processed;
                        }
                        else
                            e.Result = IpcResult.NotSupported;
                        break;
                    case IpcCommandType.FolderCompare:
                        IFolderCompareService folderCompareService = GetService(typeof(VsFolderCompareService)) as IFolderCompareService;
                        if (folderCompareService != null)
                        {
                            IpcHelper.ProcessCommand(e.Command);
                            e.Result = IpcResult.Processed;
                        }
                        else
                            e.Result = IpcResult.NotSupported;
                        break;
                    // Unrecognized command types get the same NoWindow answer as a missing window.
                    default:
                        e.Result = IpcResult.NoWindow;
                        break;
                }
            }
            catch (Exception e2)
            {
                VsOperationFailedProvider.HandleException(e2);
                e.Result = IpcResult.Failed;
            }
        }

        private void SelfCallCommandReceived(object sender, IpcCommandEventArgs<IpcCommand, IpcResult> e)
        {
            // Unlike IpcCommandReceived, this does not check for the quick start window.
            if (!AppCloseListener.Instance.HasMainWindow)
            {
                e.Result = IpcResult.NoWindow;
                return;
            }

            try
            {
                switch (e.Command.CommandType)
                {
                    case IpcCommandType.FileCompare:
                        // The service is passed as fetched and may be null if it is not
                        // registered.
                        IpcHelper.CompareFiles(e.Command, GetService(typeof(VsFileCompareService)) as IFileCompareService);
                        e.Result = IpcResult.Processed;
                        break;
                    case IpcCommandType.FolderCompare:
                        IpcHelper.CompareFolders(e.Command, GetService(typeof(VsFolderCompareService)) as IFolderCompareService);
                        e.Result = IpcResult.Processed;
                        break;
                    default:
                        e.Result = IpcResult.NoWindow;
                        break;
                }
            }
            catch (Exception e2)
            {
                VsOperationFailedProvider.HandleException(e2);
                e.Result = IpcResult.Failed;
            }
        }

        /// <summary>
        /// "255, 128, 0" splits into three parts and becomes that RGB color. Any other part count
        /// is tried as a color name, and an unknown name or a failed parse keeps defaultColor.
        /// Color.FromArgb throws for components outside 0 to 255.
        /// </summary>
        private Color StringToColor(string colorString, Color defaultColor)
        {
            Color result = defaultColor;
            if (!string.IsNullOrEmpty(colorString))
            {
                string[] parts = colorString.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 3)
                {
                    int r, g, b;
                    if (int.TryParse(parts[0].Trim(), out r) &&
                        int.TryParse(parts[1].Trim(), out g) &&
                        int.TryParse(parts[2].Trim(), out b))
                    {
                        result = Color.FromArgb(r, g, b);
                    }
                } else
                {
                    Color color = Color.FromName(colorString);
                    if (color.IsKnownColor)
                        result = color;
                }
            }
            return result;
        }

        /// <summary>
        /// The last out value, named fOpen, receives the in-project status and is cast to
        /// __VSDOCINPROJECT. A failing HRESULT throws, and IpcCommandReceived turns that into
        /// Failed.
        /// </summary>
        private __VSDOCINPROJECT GetDocumentStatus(string moniker)
        {
            IVsUIShellOpenDocument vsUIShellOpenDocument = GetService(typeof(SVsUIShellOpenDocument)) as IVsUIShellOpenDocument;
            IVsUIHierarchy pHier;
            uint pitemid;
            Microsoft.VisualStudio.OLE.Interop.IServiceProvider pSP;
            int fOpen;
            Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(vsUIShellOpenDocument.IsDocumentInAProject(moniker, out pHier, out pitemid, out pSP, out fOpen));
            return (__VSDOCINPROJECT)fOpen;
        }
    }
}
