/*
 * Hosts the comparison tool inside Visual Studio as an asynchronously loaded package. The
 * constructor attaches the shared IoC container, hooks an assembly-resolve fallback and
 * first-error tracing, and initialises the path history store. InitializeAsync then switches to
 * the main thread and runs RegisterColorsObserver, RegisterServices and RegisterActions in that
 * order. Each step resolves what the previous one put into the container. Menu commands reach Exec
 * and QueryStatus and are forwarded to the ActionDispatcher taken from the container. Closing the
 * main window can be cancelled until open comparisons are saved, and Dispose tears down the
 * container only after the base package.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Devart.CodeCompare;
using Devart.Common;
using Devart.Common.IoC;
using Devart.FileCompare;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.CodeCompare.Vs
{
  // These registration attributes declare the two proffered services, the tool window, the option
  // pages, the key binding tables, the menu resource and the editors for .cdiff and .fdiff files.
  [PackageRegistration(UseManagedResourcesOnly = true,
    AllowsBackgroundLoading = true)]
  [ProvideService("5BF640E5-5242-4467-A078-68DFFE63F4A7", ServiceName = "Devart Code Compare Service")]
  [ProvideService("CFC519F7-265A-47d0-815C-ACFD9155E4F5", ServiceName = "Devart Folder Compare Service")]
  [ProvideToolWindow(typeof(VsStructureNavigatorPane), Style = VsDockStyle.Tabbed, Orientation = ToolWindowOrientation.Left,
    Window = "3ae79031-e1bc-11d0-8f78-00a0c9110057")]
  [ProvideOptionPage(typeof (OptionsPageGeneral), "Code Compare", "General",
    101, 107, false)]
  [ProvideOptionPage(typeof(OptionsPageColors), "Code Compare", "Colors",
    101, 117, false)]
  [ProvideOptionPage(typeof(OptionsPageFile), "Code Compare", "File",
    101, 125, false)]
  [ProvideOptionPage(typeof(OptionsPageFolderComparison), "Code Compare\\Folder", "Comparison",
    122, 128, false)]
  [ProvideOptionPage(typeof(OptionsPageFolderFilter), "Code Compare\\Folder", "Filter",
    122, 127, false)]
  [ProvideOptionPage(typeof(OptionsPageFolderMisc), "Code Compare\\Folder", "Misc",
    122, 129, false)]
  [InstalledProductRegistration("#134", "#135", "5.5.11", IconResourceID = 400)]
  [Guid("7B2BD8EF-571C-47dc-87D2-6CC966FC1346")]
  [ProvideKeyBindingTable("2B7BC426-6E8F-46f4-A50A-E579BAE56658", 133, AllowNavKeyBinding = true)]
  [ProvideKeyBindingTable("0E6699AC-F74F-4411-B2E1-31E435F158B3", 124, AllowNavKeyBinding = true)]
  [ProvideMenuResource("Menus.ctmenu.11", 1)]
  [ProvideEditorExtension("E86560B4-C5D1-47f5-8150-D38496CDD676", ".cdiff", 50, NameResourceID = 105)]
  [ProvideEditorExtension("EFBFAC61-3FEA-4ef7-A858-700DA43B65C6", ".fdiff", 50, NameResourceID = 108)]
  [ProvideEditorLogicalView("E86560B4-C5D1-47f5-8150-D38496CDD676", VSConstants.LOGVIEWID.TextView_string)]
  [ProvideEditorLogicalView("EFBFAC61-3FEA-4ef7-A858-700DA43B65C6", VSConstants.LOGVIEWID.TextView_string)]
  [ProvideToolWindowVisibility("D58D3D87-862E-47e9-9B82-D4C6F9186D92", "2B7BC426-6E8F-46f4-A50A-E579BAE56658")]
  public sealed class VsCodeComparePackage : AsyncPackage, IOleCommandTarget, IVsPackage
  {
    // Exec and QueryStatus return this when commands are disabled, the dispatcher cannot be
    // resolved or dispatch threw, so the shell treats the command as not handled here.
    private const int OLECMDERR_E_NOTSUPPORTED = unchecked((int)0x80040100);

    // Set on the first Dispose call so that later calls return at once and the container is not
    // disposed twice.
    private bool packageDisposing;
    // While true, Exec and QueryStatus report every command as unsupported.
    private bool commandsDisabled;
    // Set by OnAppClosing and cleared again by a queued callback; while set,
    // ConfirmCloseComparisons returns false without prompting.
    private bool appClosing;
    private EnvDTE.SolutionEvents solutionEvents;
    // Set by OnBeginShutdown; only QueryStatus checks it, while Exec still dispatches.
    private bool IDEClosing;

    public VsCodeComparePackage()
    {
      // Runs before InitializeAsync, so the shared container is linked to this package before any
      // service is added.
      ServiceProvider.SetParent(this);

      // The handler is attached to the whole AppDomain, so it sees every failed load in the
      // process, but it acts only on names with one public key token.
      AppDomain.CurrentDomain.AssemblyResolve += ResolveAssemblyForError;

      Tracer.OnFirstError += OnFirstCompareError;

      PathHistoryStore.InitalizeStore(ProductPaths.UserAppDataFolder);
    }

    public IocServiceProvider ServiceProvider => GlobalServices.ServiceProvider;

    // Forwards to the base Package's non-public GetPropertyPage through reflection.
    int Microsoft.VisualStudio.Shell.Interop.IVsPackage.GetPropertyPage(ref Guid guidPage, VSPROPSHEETPAGE[] psp)
    {
      try
      {
        var propertyPageMethod = typeof(Package).GetMethod(
          "GetPropertyPage",
          System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        // Invoke takes arguments in an object array, so a ref parameter's new value is only
        // visible in that array afterwards.
        object[] propertyMethodParameters = new object[] { guidPage, psp };
        var returnValue = (int)propertyPageMethod.Invoke(this, propertyMethodParameters);
        // Copies the possibly changed guid back from slot 0 so that the caller's ref argument is
        // updated.
        guidPage = (Guid)propertyMethodParameters[0];
        return returnValue;
      }
      catch (Exception ex)
      {
        // Logs the failure with the page guid and then rethrows; an exception from the invoked
        // method arrives wrapped in TargetInvocationException.
        VsOperationFailedProvider.HandleException("Error while get property page:" + guidPage.ToString(), ex);
        throw;
      }
    }

    // Returns true when the caller should cancel the close. This only happens when the app is not
    // already closing and the active frame is a file compare, a folder compare or holds a nested
    // compare frame.
    internal bool ConfirmCloseComparisons()
    {
      if (!this.appClosing)
      {
        IVsWindowFrame activeFrame = ServiceProvider.Resolve<ActiveFrameProvider>().FindCurrentIVsWindowFrame();

        // The callback closes all compare windows only if saving succeeds and reports false
        // otherwise. The result of CloseComparisons is negated because this method's true means
        // cancel.
        if (activeFrame != null &&
          (VsDocumentUtils.IsCompareFrame(activeFrame) ||
          VsDocumentUtils.IsFolderCompareFrame(activeFrame) ||
          VsDocumentUtils.HasNestedCompareFrame(activeFrame)))
          return !CodeCompareUtils.CloseComparisons(this.ServiceProvider, String.Format(AutoCodeCompareResources.PackageDisposing, ResourceKeys.ResourceKeyOne), true,
            delegate
            {
              if (VsDocumentUtils.SaveAllDocuments(false))
              {
                VsDocumentUtils.CloseAllCompareWindows();
                return true;
              }
              return false;
            });
      }
      return false;
    }

    protected override void Dispose(bool disposing)
    {
      if (this.packageDisposing)
        return;

      this.packageDisposing = true;

      // Tooltips are closed before the base dispose, while the services they may use still exist.
      TrialTooltipManager.CloseAllTooltips();

      base.Dispose(disposing);

      // After base.Dispose was called all services 
      // are destroyed and disposed so IocContainer.Dispose is more safe
      ServiceProvider.Dispose();
      // Runs last, after the container is gone.
      UnhandledExceptionHelper.Terminate();
    }

    // Handles only names carrying the given token. It keeps the simple name before the first comma
    // and replaces " Code " with a single space, so "A Code B, Version=…" becomes "A B". It then
    // looks for "A B.dll" under the InstallDir read from the 64-bit HKLM key.
    private static System.Reflection.Assembly ResolveAssemblyForError(object sender, ResolveEventArgs args)
    {
      string assemblyName = args.Name;
      if (assemblyName.Contains(", PublicKeyToken=f893de1de52441bb"))
      {
        //Name, Version, culture and pubkey
        int firstCommaIndex = assemblyName.IndexOf(',');
        if (firstCommaIndex > 0)
          assemblyName = assemblyName.Substring(0, firstCommaIndex);

        assemblyName = assemblyName.Replace(" Code ", " ");

        string valuePath = Path.Combine(RegistryHelper.GetHKLM64StringValue(@"SOFTWARE\Microsoft\VisualStudio\14.0", "InstallDir"), assemblyName + ".dll");

        try
        {
          // A missing file or a failed load falls through to null, which leaves resolution to the
          // runtime.
          if (valuePath != null && File.Exists(valuePath))
            return System.Reflection.Assembly.LoadFrom(valuePath);
        }
        catch
        {
        }
      }
      return null;
    }

    private void OnFirstCompareError(object sender, EventArgs args)
    {
      // Adds the component report to the trace when the first error is raised.
      Tracer.WriteInfo(ErrorReportHandler.GetComponentsReport());
    }

    // Really package could be initialized only on the main thread, but InitializeAsync should be used to ensure VS thread compatibility.
    protected override async System.Threading.Tasks.Task InitializeAsync(CancellationToken cancellationToken, IProgress<ServiceProgressData> progress)
    {
      // Everything below registers services and UI hooks, so it runs on the main thread.
      await JoinableTaskFactory.SwitchToMainThreadAsync(cancellationToken);

      // The crash reporter is turned on before base initialisation so that failures from that
      // point on are covered.
      WithCrashReporterEnabled.FullEnabled = true;
      await base.InitializeAsync(cancellationToken, progress);

      // Order matters: RegisterServices attaches its color provider to the ColorsObserver added
      // here, and RegisterActions resolves the IActionService that RegisterServices maps.
      RegisterColorsObserver();
      RegisterServices();
      RegisterActions();

      ((AppCloseListenerBase)AppCloseListener.Instance).MainWindowClose += OnMainWindowClose;
      ((AppCloseListenerBase)AppCloseListener.Instance).MainWindowDestroy += OnMainWindowDestroy;
    }

    private void RegisterServices()
    {
      var colorProvider = new VsColorProvider(this);
      ServiceProvider.Add(typeof(ColorProvider), colorProvider);
      // The provider is attached only when RegisterColorsObserver has already added the observer.
      if (((IocContainer)ServiceProvider).CanResolve(typeof(ColorsObserver)))
        ServiceProvider.Resolve<ColorsObserver>().RegisterColorProvider(colorProvider);
      VsDocumentUtils.SetServiceProvider(ServiceProvider);

      // Both service GUIDs are proffered with this package as provider. ThrowOnFailure turns a
      // failed HRESULT into an exception that aborts InitializeAsync.
      var profferService = ServiceProvider.Resolve<IProfferService>();
      Tracer.WriteInfo(@"Proffer services");
      uint ProffferedServiceCookie;
      Guid ServiceGuid;
      ServiceGuid = typeof(VsFileCompareService).GUID;
      ErrorHandler.ThrowOnFailure(profferService.ProfferService(ref ServiceGuid, this, out ProffferedServiceCookie));
      ServiceGuid = typeof(VsFolderCompareService).GUID;
      ErrorHandler.ThrowOnFailure(profferService.ProfferService(ref ServiceGuid, this, out ProffferedServiceCookie));

      // The file and folder services are registered as ready instances, while most entries below
      // are mapped to implementation types.
      ServiceProvider.AddService(typeof(VsFileCompareService), new VsFileCompareService(this.ServiceProvider), true);
      var folderService = new VsFolderCompareService(this.ServiceProvider);
      ServiceProvider.AddService(typeof(VsFolderCompareService), folderService, true);
      // One folder service instance is registered under both its concrete type and
      // IFolderCompareService, so both keys resolve to the same object.
      ServiceProvider.AddService(typeof(IFolderCompareService), folderService, true);

      // Services to get it from code; otherwise TypeLoadError could be generated.
      ServiceProvider.Add(typeof(VsCodeComparePackage), this);
      ServiceProvider.Add(typeof(IActionService), typeof(ActionService));
      ServiceProvider.Add(typeof(IComparableHostFactory), typeof(ComparableHostFactory));
      ServiceProvider.Add(typeof(IVsTextEditorFactory), typeof(EditorFactory));
      ServiceProvider.Add(typeof(ActionDispatcher), typeof(CommandBinder));
      ServiceProvider.Add(typeof(IContextMenuService), typeof(ContextMenuService));
      ServiceProvider.Add(typeof(IShortcutProvider), typeof(ShortcutProvider));
      ServiceProvider.Add(typeof(IFileObserver), typeof(VsFileObserver));
      ServiceProvider.Add(typeof(IMessageService), typeof(VsMessageService));
      ServiceProvider.Add(typeof(IOperationFailedProvider), VsOperationFailedProvider.Instance);
      ServiceProvider.Add(typeof(IStudioFilesHelper), typeof(VsStudioFilesHelper));
      ServiceProvider.Add(typeof(MemoryTrackService), typeof(VsMemoryTrackService));
      // The license checker type is chosen at run time by CodeCompareUtils.
      ServiceProvider.Add(typeof(ILicenseChecker), CodeCompareUtils.GetTrialCheckerType());
      ServiceProvider.Add(typeof(IUIContextTracker), CodeCompareUIContextTracker.Instance);
      ServiceProvider.Add(typeof(LicenseActivationService), new LicenseActivationService());
    }

    // Must run after RegisterServices, which maps IActionService. Four actions are built here
    // because they need arguments: the options action gets this package and the diff explorer
    // action gets the container.
    private void RegisterActions()
    {
      var actionService = ServiceProvider.Resolve<IActionService>();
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

    // Registers the outlining coordinator and an observer holding four diff palettes. This runs
    // first so that RegisterServices can attach the color provider to the observer.
    private void RegisterColorsObserver()
    {
      ServiceProvider.Add(typeof(CompareOutliningCoordinator), new CompareOutliningCoordinator(ServiceProvider));
      var colorsObserver = new ColorsObserver();
      colorsObserver.RegisterDiffPalette(GdiPlusDiffPalette.Instance);
      colorsObserver.RegisterDiffPalette(MapDiffPalette.Instance);
      colorsObserver.RegisterDiffPalette(StructureNavigationPalette.Instance);
      colorsObserver.RegisterDiffPalette(WpfDiffPalette.Instance);
      ServiceProvider.Add(typeof(ColorsObserver), colorsObserver);
    }

    private void OnMainWindowClose(object sender, CancelEventArgs e)
    {
      // When true, the main window stays open.
      e.Cancel = ConfirmCloseComparisons();
    }

    // Once the window is destroyed, both handlers are removed so that the listener singleton no
    // longer references this package.
    private void OnMainWindowDestroy(object sender, EventArgs e)
    {
      ((AppCloseListenerBase)AppCloseListener.Instance).MainWindowDestroy -= OnMainWindowDestroy;
      ((AppCloseListenerBase)AppCloseListener.Instance).MainWindowClose -= OnMainWindowClose;
    }

    private void OnAppClosing(object sender, EventArgs e)
    {
      this.appClosing = true;
      // The flag stays true only until the queued callback runs, so the save prompt is skipped
      // only for the close in progress.
      SafeInvoker.BeginInvoke(new System.Windows.Forms.MethodInvoker(() =>
      {
        this.appClosing = false;
      }));
    }

    // A close that is already cancelled is left alone. When compare panes exist, a failed save
    // cancels the close. Otherwise all compare windows are closed, even when there are no compare
    // panes.
    private void OnQueryCloseSolution(ref bool cancel)
    {
      if (!cancel)
      {
        if (VsDocumentUtils.HasComparePane())
          cancel = !VsDocumentUtils.SaveAllDocuments(true);
        if (!cancel)
          VsDocumentUtils.CloseAllCompareWindows();
      }
    }

    #region IOleCommandTarget
    // Dispatches only when an ActionDispatcher is resolvable. Exceptions are reported and turned
    // into not-supported instead of reaching the shell.
    public int Exec(ref Guid guidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
    {
      if (this.commandsDisabled)
        return OLECMDERR_E_NOTSUPPORTED;

      try
      {
        if (ServiceProvider.CanResolve(typeof(ActionDispatcher)))
          return ServiceProvider.Resolve<ActionDispatcher>().exec(ServiceProvider.Resolve<IActionService>(),
            ref guidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
      }
      catch (Exception ex)
      {
        VsOperationFailedProvider.HandleException(ex);
      }
      return OLECMDERR_E_NOTSUPPORTED;
    }

    // Unlike Exec, this also reports every command as unsupported once IDEClosing is set.
    public int QueryStatus(ref Guid guidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
    {
      if (this.commandsDisabled || this.IDEClosing)
        return OLECMDERR_E_NOTSUPPORTED;

      try
      {
        if (ServiceProvider.CanResolve(typeof(ActionDispatcher)))
          return ServiceProvider.Resolve<ActionDispatcher>().queryStatus(ServiceProvider.Resolve<IActionService>(),
            ref guidCmdGroup, cCmds, prgCmds, pCmdText);
      }
      catch (Exception ex)
      {
        VsOperationFailedProvider.HandleException(ex);
      }
      return OLECMDERR_E_NOTSUPPORTED;
    }
    #endregion

    private void OnBeginShutdown()
    {
      // Read by QueryStatus to stop answering command status during shutdown.
      this.IDEClosing = true;
    }
  }
}
