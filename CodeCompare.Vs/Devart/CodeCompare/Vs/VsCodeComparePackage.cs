/*
 * Hosts Code Compare inside Visual Studio as an async package. The constructor hooks assembly
 * resolution and error tracing. InitializeAsync runs on the main thread and fills the shared
 * GlobalServices container with options, services, editor factories and actions. It then
 * subscribes to main-window, DTE shutdown and solution-close events, so open comparison documents
 * can be saved or kept before the IDE or solution closes. Exec and QueryStatus forward shell
 * commands to the resolved VsCommandService. Dispose tears down the shared state a single time.
 */
using System;
using System.ComponentModel.Design;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Devart.CodeCompare;
using Devart.Common;
using Devart.Common.IoC;
using Devart.FileCompare;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using EnvDTE;

namespace Devart.CodeCompare.Vs
{
    [PackageRegistration(UseManagedResourcesOnly = true, AllowsBackgroundLoading = true)]
    [ProvideService("5BF640E5-5242-4467-A078-68DFFE63F4A7", ServiceName = "Devart Code Compare Service")]
    [ProvideService("CFC519F7-265A-47d0-815C-ACFD9155E4F5", ServiceName = "Devart Folder Compare Service")]
    [ProvideToolWindow(typeof(VsStructureNavigatorPane), Style = VsDockStyle.Tabbed, Window = "3ae79031-e1bc-11d0-8f78-00a0c9110057", Orientation = ToolWindowOrientation.Left)]
    [ProvideToolWindowVisibility("D58D3D87-862E-47e9-9B82-D4C6F9186D92", "2B7BC426-6E8F-46f4-A50A-E579BAE56658")]
    [ProvideOptionPage(typeof(OptionsPageGeneral), "Code Compare", "General", 101, 107, false)]
    [ProvideOptionPage(typeof(OptionsPageColors), "Code Compare", "Colors", 101, 117, false)]
    [ProvideOptionPage(typeof(OptionsPageFile), "Code Compare", "File", 101, 125, false)]
    [ProvideOptionPage(typeof(OptionsPageFolderFilter), "Code Compare\\Folder", "Filter", 122, 127, false)]
    [ProvideOptionPage(typeof(OptionsPageFolderComparison), "Code Compare\\Folder", "Comparison", 122, 128, false)]
    [ProvideOptionPage(typeof(OptionsPageFolderMisc), "Code Compare\\Folder", "Misc", 122, 129, false)]
    [ProvideEditorExtension("E86560B4-C5D1-47f5-8150-D38496CDD676", ".cdiff", 50, NameResourceID = 105)]
    [ProvideEditorLogicalView("E86560B4-C5D1-47f5-8150-D38496CDD676", "{7651A703-06E5-11D1-8EBD-00A0C90F26EA}")]
    [ProvideEditorExtension("EFBFAC61-3FEA-4ef7-A858-700DA43B65C6", ".fdiff", 50, NameResourceID = 108)]
    [ProvideEditorLogicalView("EFBFAC61-3FEA-4ef7-A858-700DA43B65C6", "{7651A703-06E5-11D1-8EBD-00A0C90F26EA}")]
    [ProvideMenuResource("Menus.ctmenu.11", 1)]
    [ProvideKeyBindingTable("0E6699AC-F74F-4411-B2E1-31E435F158B3", 124, AllowNavKeyBinding = true)]
    [ProvideKeyBindingTable("2B7BC426-6E8F-46f4-A50A-E579BAE56658", 133, AllowNavKeyBinding = true)]
    [Guid("7B2BD8EF-571C-47dc-87D2-6CC966FC1346")]
    [InstalledProductRegistration("#134", "#135", "5.5.11", IconResourceID = 400)]
    public sealed class VsCodeComparePackage : AsyncPackage, Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget, Microsoft.VisualStudio.Shell.Interop.IVsPackage
    {
        private const int COR_E_OBJECTDISPOSED = unchecked((int)0x80131622);
        /// <summary>
        /// Guards Dispose so the shared container and the exception helper are torn down only on
        /// the first call.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Set in InitializeAsync; when true, initialization stops early and Exec and QueryStatus
        /// answer with OLECMDERR_E_UNKNOWNGROUP without touching the container.
        /// </summary>
        private bool _isHiddenMode;
        /// <summary>
        /// True from the moment the main window starts activating until a callback posted to the
        /// main thread clears it; while it is set, ProcessAppClosing does not intercept a close.
        /// </summary>
        private bool _isMainWindowActivating;
        /// <summary>
        /// Kept in a field so the EnvDTE event object stays referenced; held only in a local, it
        /// could be garbage-collected, and its QueryCloseSolution handler would stop firing.
        /// </summary>
        private SolutionEvents _solutionEvents;

        #region Public Properties

        /// <summary>
        /// Gets the dependency injection container.
        /// </summary>
        /// <value>
        /// The dependency injection container.
        /// </value>
        public IocServiceProvider ServiceProvider => GlobalServices.ServiceProvider;

        #endregion

        #region Constructor & Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="VsCodeComparePackage"/> class.
        /// </summary>
        public VsCodeComparePackage()
        {
            // just to ensure the package class is always initialized first,
            // while others will be instantiated after it within the nested services
            ServiceProvider.SetParent(this);

            // Hooked before anything can request the parser assemblies, so
            // CurrentDomain_AssemblyResolve can redirect those loads.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            Tracer.OnFirstError += Tracer_OnFirstError;
            // Roots the path history store in the per-user application data folder before any
            // comparison can read or record paths.
            PathHistoryStore.InitalizeStore(ProductPaths.UserAppDataFolder);
        }

        /// <inheritdoc/>
        int Microsoft.VisualStudio.Shell.Interop.IVsPackage.GetPropertyPage(ref Guid rguidPage, Microsoft.VisualStudio.Shell.Interop.VSPROPSHEETPAGE[] ppage)
        {
            // Calls the base Package's explicit IVsPackage.GetPropertyPage. Because that
            // implementation is private to Package, it is located by its qualified name through
            // reflection rather than called through base.
            try
            {
                var getPropertyPage = typeof(Microsoft.VisualStudio.Shell.Package).GetMethod("Microsoft.VisualStudio.Shell.Interop.IVsPackage.GetPropertyPage", BindingFlags.NonPublic | BindingFlags.Instance);
                // Reflection writes ref parameters back into this array, so rguidPage is copied
                // back from args[0] after the call.
                var args = new object[] { rguidPage, ppage };
                int result = (int)getPropertyPage.Invoke(this, args);

                rguidPage = (Guid)args[0];
                return result;
            }
            catch (Exception ex)
            {
                // The failure is reported with the requested page GUID as context and then
                // propagated to the shell.
                VsOperationFailedProvider.HandleException($"Page {rguidPage}", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Returns true when the main-window close should be cancelled. A close is intercepted only
        /// while no activation is in progress and the active frame is a file or folder comparison
        /// pane or a file-compare child frame. It is cancelled when CloseComparisons returns false.
        /// The callback first runs the save prompt, returning false if that is declined, and
        /// otherwise closes every comparison document.
        /// </summary>
        internal bool ProcessAppClosing()
        {
            if (!this._isMainWindowActivating)
            {
                Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame topFrame = ServiceProvider.Resolve<VsSelectionObserver>().ActiveFrame;
                if (topFrame != null && (VsDocumentUtils.IsFileCompareWindowPane(topFrame) || VsDocumentUtils.IsFolderCompareWindowPane(topFrame) || VsDocumentUtils.IsFileCompareChildFrame(topFrame)))
                {
                    if (!CodeCompareUtils.CloseComparisons(ServiceProvider, $"You can close comparison documents only and keep{Environment.NewLine}{VsInfoHelper.IDEName} open.{Environment.NewLine}{Environment.NewLine}Do you want to minimize {VsInfoHelper.IDEName}?", true, () =>
                    {
                        if (!VsDocumentUtils.SimulateSaveBeforeClosing(false))
                        {
                            return false;
                        }

                        VsDocumentUtils.CloseComparisonDocuments();
                        return true;
                    }))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Order: tooltip helper, then the base package, then the shared container, and last the
        /// unhandled-exception helper.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this._disposed)
            {
                return;
            }

            this._disposed = true;

            VsVSGTooltipHelper.Dispose();
            base.Dispose(disposing);
            ServiceProvider.Dispose();

            UnhandledExceptionHelper.Terminate();
        }

        /// <summary>
        /// Redirects failed loads of assemblies whose name contains "QWhale" (case-sensitive) to
        /// Devart.Parser assemblies in the install folder. The install folder is read from the
        /// 64-bit HKLM uninstall key. For example, "QWhale.Syntax, Version=…, Culture=neutral" is
        /// cut at the first comma to "QWhale.Syntax", renamed to "Devart.Parser.Syntax", and loaded
        /// from InstallLocation\Devart.Parser.Syntax.dll.
        /// </summary>
        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            string asmName = args.Name;
            if (asmName.Contains("QWhale"))
            {
                int index = asmName.IndexOf(',');
                // A name with no comma, or one that starts with a comma, is kept whole.
                if (index > 0)
                {
                    asmName = asmName.Substring(0, index);
                }

                asmName = asmName.Replace("QWhale.", "Devart.Parser.");

                string installLocation = RegistryHelper.GetHKLM64StringValue("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\CodeCompare_is1", "InstallLocation");
                var asmPath = installLocation != null ? Path.Combine(installLocation, asmName + ".dll") : null;
                try
                {
                    if (asmPath != null && File.Exists(asmPath))
                    {
                        return Assembly.LoadFrom(asmPath);
                    }
                }
                catch
                {
                }
            }

            return null;
        }

        /// <summary>
        /// On the tracer's first error, the list of installed extensions is written to the log.
        /// </summary>
        private void Tracer_OnFirstError(object sender, EventArgs e)
        {
            Tracer.WriteInfo(VsErrorHandler.GenerateExtensions());
        }

        #endregion

        #region Package Members

        /// <summary>
        /// Initialization of the package; this method is called right after the package is sited, so this is the place
        /// where you can put all the initialization code that rely on Visual Studio services.
        /// </summary>
        protected override async System.Threading.Tasks.Task InitializeAsync(CancellationToken cancellationToken, IProgress<ServiceProgressData> progress)
        {
            // Everything below uses Visual Studio services and DTE, which require the UI thread,
            // so the switch must come first.
            await base.JoinableTaskFactory.SwitchToMainThreadAsync(cancellationToken);

            // Records this thread as the main thread for SafeInvoker; MainWindowActivating later
            // posts work back to it through BeginInvoke.
            SafeInvoker.SetCurrentThreadAsMain();

            // Registered before the hidden-mode check, so product info can be resolved even when
            // initialization stops early.
            ServiceProvider.Add(typeof(IProductInfo), CodeCompareUtils.GetProductInfoType());
            VsDocumentUtils.Initialize(this);
            _isHiddenMode = VsUtils.IsHiddenMode();
            // In hidden mode or an unsupported IDE, no factories, services, actions or event
            // handlers are registered. Exec and QueryStatus then find no VsCommandService and
            // report an unknown command group.
            if (_isHiddenMode || !VsUtils.IsSupportedIDE)
            {
                return;
            }

            try
            {
                TrialExecuter.Initialize();

                // Installed before base initialization, so later failures are routed through
                // VsErrorHandler.
                UnhandledExceptionHelper.Initialize(ServiceProvider, true);
                UnhandledExceptionHelper.Instance.AddErrorHandler(new VsErrorHandler());

                Tracer.WriteInfo("Initializing Code Compare Package...");

                await base.InitializeAsync(cancellationToken, progress);

                // With the "setup" command-line option, the method returns after base
                // initialization and skips all registrations.
                if (VsUtils.IsCommandLineOptionSet(ServiceProvider, "setup"))
                {
                    return;
                }

                // Register our editor factories.
                Tracer.WriteInfo("Registering 'CodeCompareEditorFactory'...");
                this.RegisterEditorFactory(new VsFileCompareEditorFactory(ServiceProvider));
                this.RegisterEditorFactory(new VsFolderCompareEditorFactory(ServiceProvider));

                // Register observers
                AppCloseListener.Instance.MainWindowClose += this.AppCloseListener_MainWindowClose;
                AppCloseListener.Instance.MainWindowActivating += this.AppCloseListener_MainWindowActivating;
                AppCloseListener.Instance.MainWindowDestroy += this.AppCloseListener_MainWindowDestroy;
                // Registered as a type; ProcessAppClosing resolves it to read the active window
                // frame.
                ServiceProvider.Add(typeof(VsSelectionObserver), typeof(VsSelectionObserver));

                // RegisterOptions must run before RegisterServices, which checks for the
                // ColorsObserver registered here. RegisterActions must run after RegisterServices,
                // because it resolves the IActionService registered there.
                RegisterOptions();
                RegisterServices();
                RegisterActions();

                _DTE applicationObject = VsUtils.GetDTE(true);
                // Without DTE, no shutdown or solution-close handler is attached, and
                // _isVisualStudioShutdown stays false.
                if (applicationObject != null)
                {
                    applicationObject.Events.DTEEvents.OnBeginShutdown += this.DTEEvents_OnBeginShutdown;
                    this._solutionEvents = applicationObject.Events.SolutionEvents;
                    this._solutionEvents.QueryCloseSolution += this.SolutionEvents_QueryCloseSolution;
                }

                var licenseActivationService = ServiceProvider.Resolve<LicenseActivationService>();
                var productInfo = GlobalServices.ProductInfo;
                if (productInfo.CurrentLicense.LicenseType == LicenseType.Trial)
                {
                    // Not awaited: the license check is started for trial licenses only, and
                    // initialization continues at once.
                    licenseActivationService.CheckLicenseStatusAsync(productInfo.CurrentLicense.LicenseNumber, cancellationToken);
                }

                Tracer.WriteInfo("Code Compare Package loaded.");
            }
            catch (Exception ex)
            {
                // Failures are reported, not rethrown, so the package stays loaded with whatever
                // was registered before the exception.
                VsOperationFailedProvider.HandleException(ex);
            }
        }

        private void RegisterServices()
        {
            VsColorProvider colorsProvider = new Devart.CodeCompare.Vs.VsColorProvider(this);
            ServiceProvider.Add(typeof(ColorProvider), colorsProvider);
            // The color provider is connected to the observer only if RegisterOptions has already
            // added it.
            if (ServiceProvider.CanResolve(typeof(ColorsObserver)))
            {
                ServiceProvider.Resolve<ColorsObserver>().RegisterColorProvider(colorsProvider);
            }

            VsDocumentUtils.Initialize(ServiceProvider);

            // The shell's IProfferService, used to publish the two compare services under their
            // type GUIDs with this package as the provider.
            var pServices = this.ServiceProvider.Resolve<Microsoft.VisualStudio.Shell.Interop.IProfferService>();
            uint cookie;
            Guid guid;

            Tracer.WriteInfo("Registering 'VsCodeCompareService' service...");
            guid = typeof(VsFileCompareService).GUID;
            // ThrowOnFailure turns a failing HRESULT into an exception, which InitializeAsync
            // catches and reports.
            ErrorHandler.ThrowOnFailure(pServices.ProfferService(ref guid, this, out cookie));

            guid = typeof(VsFolderCompareService).GUID;
            ErrorHandler.ThrowOnFailure(pServices.ProfferService(ref guid, this, out cookie));

            this.ServiceProvider.AddService(typeof(VsFileCompareService), new VsFileCompareService(ServiceProvider), true);
            var folderCompareService = new VsFolderCompareService(ServiceProvider);
            // One VsFolderCompareService instance is registered under both its concrete type and
            // IFolderCompareService, so both keys resolve to the same object.
            this.ServiceProvider.AddService(typeof(VsFolderCompareService), folderCompareService, true);
            this.ServiceProvider.AddService(typeof(IFolderCompareService), folderCompareService, true);

            ServiceProvider.Add(typeof(VsCodeComparePackage), this);
            // The package is registered as itself and as the base Package, so either type resolves
            // to this instance.
            ServiceProvider.Add(typeof(Package), this);
            ServiceProvider.Add(typeof(IActionService), typeof(ActionService));
            ServiceProvider.Add(typeof(IComparableHostFactory), typeof(VsComparableHostFactory));
            ServiceProvider.Add(typeof(IVsTextEditorFactory), typeof(VsTextEditorFactory));
            ServiceProvider.Add(typeof(VsCommandService), typeof(VsCommonCommandSerivce));
            ServiceProvider.Add(typeof(IContextMenuService), typeof(ContextMenuService));
            ServiceProvider.Add(typeof(IShortcutProvider), typeof(VsShortcutProvider));
            ServiceProvider.Add(typeof(IFileObserver), typeof(VsFileObserver));
            ServiceProvider.Add(typeof(IMessageService), typeof(VsMessageService));
            // Add receives either a type, for the container to build, or a ready-made instance
            // such as this singleton.
            ServiceProvider.Add(typeof(IOperationFailedProvider), VsOperationFailedProvider.Instance);
            ServiceProvider.Add(typeof(IStudioFilesHelper), typeof(VsStudioFilesHelper));
            ServiceProvider.Add(typeof(MemoryTrackService), typeof(VsMemoryTrackService));
            ServiceProvider.Add(typeof(ILicenseChecker), CodeCompareUtils.GetTrialCheckerType());
            ServiceProvider.Add(typeof(IUIContextTracker), VSUIContextTracker.Instance);

            // Registered last; InitializeAsync resolves it right after RegisterServices returns.
            ServiceProvider.Add(typeof(LicenseActivationService), new LicenseActivationService());
        }

        private void RegisterActions()
        {
            // Generic registrations pass only the action type; the others pass a constructed
            // instance, for actions that need the package or the container.
            var actionService = ServiceProvider.Resolve<IActionService>();

            // Register VS menu items
            actionService.RegisterAction<VsCreateFileCompareAction>();
            actionService.RegisterAction<VsCreateFromExistingAction>();
            actionService.RegisterAction<VsCreateFolderCompareAction>();
            actionService.RegisterAction<VsCreateFromThisDocumentAction>();

            actionService.RegisterAction<VsHelpAction>();
            actionService.RegisterAction<VsCheckForUpdatesAction>();
            actionService.RegisterAction<VsAboutAction>();

            actionService.RegisterAction<VSRegisterProductAction>();
            actionService.RegisterAction(typeof(FeedbackAction), new FeedbackAction());

            actionService.RegisterAction(typeof(GoProAction), new GoProAction());

            actionService.RegisterAction(typeof(VsOptionsAction), new VsOptionsAction(this));
            actionService.RegisterAction(typeof(VsShowDiffExplorerAction), new VsShowDiffExplorerAction(ServiceProvider));

            actionService.RegisterAction<SNHideIdenticalMembersAction>();
            actionService.RegisterAction<SNSortByTypeAndAlphabeticalAction>();
        }

        private void RegisterOptions()
        {
            ServiceProvider.Add(typeof(VsOptionsObserver), new VsOptionsObserver(ServiceProvider));

            // Each palette is registered with the observer before the observer itself is added to
            // the container.
            ColorsObserver observer = new ColorsObserver();
            observer.RegisterDiffPalette(GdiPlusDiffPalette.Instance);
            observer.RegisterDiffPalette(MapDiffPalette.Instance);
            observer.RegisterDiffPalette(StructureNavigationPalette.Instance);
            observer.RegisterDiffPalette(WpfDiffPalette.Instance);
            ServiceProvider.Add(typeof(ColorsObserver), observer);
        }

        private void AppCloseListener_MainWindowClose(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancels the main-window close whenever ProcessAppClosing asks to keep the IDE open.
            e.Cancel = ProcessAppClosing();
        }

        private void AppCloseListener_MainWindowDestroy(object sender, EventArgs e)
        {
            // Once the main window is destroyed, the close and destroy handlers are removed from
            // the listener.
            AppCloseListener.Instance.MainWindowDestroy -= this.AppCloseListener_MainWindowDestroy;
            AppCloseListener.Instance.MainWindowClose -= this.AppCloseListener_MainWindowClose;
        }

        private void AppCloseListener_MainWindowActivating(object sender, EventArgs e)
        {
            this._isMainWindowActivating = true;
            // The flag is cleared by a callback posted to the main thread, so it stays set for the
            // rest of the current activation processing.
            SafeInvoker.BeginInvoke(new MethodInvoker(() =>
            {
                this._isMainWindowActivating = false;
            }));
        }

        private void SolutionEvents_QueryCloseSolution(ref bool fCancel)
        {
            // If another handler has already cancelled, nothing is done. If any comparison
            // document is open, the save prompt runs and declining it cancels the close. When the
            // close is not cancelled, the comparison documents are closed.
            if (!fCancel)
            {
                if (VsDocumentUtils.IsAnyComparisonDocumentOpen())
                {
                    fCancel = !VsDocumentUtils.SimulateSaveBeforeClosing(true);
                }

                if (!fCancel)
                {
                    VsDocumentUtils.CloseComparisonDocuments();
                }
            }
        }

        /// <summary>
        /// Forwards the command to VsCommandService along with the action service. It returns
        /// OLECMDERR_E_UNKNOWNGROUP in hidden mode, when VsCommandService is not registered, or
        /// after an exception has been reported.
        /// </summary>
        public int Exec(ref Guid guidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            if (!this._isHiddenMode)
            {
                try
                {
                    if (ServiceProvider.CanResolve(typeof(VsCommandService)))
                    {
                        return ServiceProvider.Resolve<VsCommandService>().Exec(ServiceProvider.Resolve<IActionService>(), ref guidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
                    }
                }
                catch (Exception ex)
                {
                    VsOperationFailedProvider.HandleException(ex);
                }
            }

            return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;
        }

        public int QueryStatus(ref Guid guidCmdGroup, uint cCmds, Microsoft.VisualStudio.OLE.Interop.OLECMD[] prgCmds, IntPtr pCmdText)
        {
            // In addition to Exec's conditions, QueryStatus stops handling commands once DTE has
            // signalled the start of shutdown.
            if (!this._isHiddenMode && !this._isVisualStudioShutdown)
            {
                try
                {
                    if (ServiceProvider.CanResolve(typeof(VsCommandService)))
                    {
                        return ServiceProvider.Resolve<VsCommandService>().QueryStatus(ServiceProvider.Resolve<IActionService>(), ref guidCmdGroup, cCmds, prgCmds, pCmdText);
                    }
                }
                catch (Exception ex)
                {
                    VsOperationFailedProvider.HandleException(ex);
                }
            }

            return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;
        }

        /// <summary>
        /// Set by the DTE OnBeginShutdown handler; only QueryStatus reads it.
        /// </summary>
        private bool _isVisualStudioShutdown;

        private void DTEEvents_OnBeginShutdown()
        {
            this._isVisualStudioShutdown = true;
        }

        #endregion
    }
}
