/*
 * Tool window titled Diff Explorer that hosts the structure navigator control offered by the
 * document view in the active window frame, and shows a placeholder label while no view offers
 * one. It follows the active frame through ActiveFrameProvider.FrameChanged, swaps providers by
 * moving their navigator controls into and out of its panel, and takes its colors from
 * ColorProvider. Through IVsWindowFrameNotify3 it also watches its own show and hide events. When
 * it is hidden while the main Diff Explorer frame was on screen and both windows float, a short
 * timer shows that frame again without activating it.
 */
using System;
using System.Drawing;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.VisualStudio.Utilities;
using Devart.Common.IoC;
using Devart.Shell.Compare;

namespace Devart.CodeCompare.Vs
{
  [Guid(GuidString)]
  public class VsStructureNavigatorPane : ToolWindowPane, IVsWindowFrameNotify3
  {
    public const string GuidString = "D58D3D87-862E-47e9-9B82-D4C6F9186D92";

    private IocServiceProvider iocServiceProvider;
    private ActiveFrameProvider windowFrameListener;
    /// <summary>
    /// Provider whose navigator is hosted or awaited; its event handlers stay attached only while
    /// it is current.
    /// </summary>
    private IStructureNavigateProvider navigateProvider;
    private Control panel;
    private FlatTopCenterLabel control;
    private Timer showNoActivateTimer;
    private int lastShowTime;
    /// <summary>
    /// Whether the main Diff Explorer frame was on screen at the last checked tab activation.
    /// </summary>
    private bool frameOnScreen;

    public VsStructureNavigatorPane() : base(null)
    {
      try
      {
        
        BitmapResourceID = 300 + VsUtils.GetResourcesSuffix();
        BitmapIndex = 14;
        Caption = @"Diff Explorer";
        ToolBar = new CommandID(CommandGuids.MainCommandSetGuid, 0x5000);
        ToolBarLocation = (int) VSTWT_LOCATION.VSTWT_TOP;

        // With per-monitor DPI awareness on, the panel is created inside a system-aware scope, so
        // it gets that DPI context.
        if (DpiAwareness.IsPerMonitorAwarenessEnabled)
        {
          using (DpiAwareness.EnterDpiScope(DpiAwarenessContext.SystemAware))
          {
            panel = new Control();
          }
        }
        else
          panel = new Control();

        control = new FlatTopCenterLabel();
      }
      catch (Exception exc)
      {
        VsOperationFailedProvider.HandleException(exc);
      }
    }

    public override IWin32Window Window
    {
      get
      {
        return panel;
      }
    }

    public override void OnToolWindowCreated()
    {
      try
      {
        base.OnToolWindowCreated();

        // The label starts 32 pixels down and fills the rest of the panel.
        control.Location = new Point(0, 32);
        control.Size = new Size(panel.Width, panel.Height - 32);
        panel.Font = new Font("Microsoft Sans Serif", 8.0F, FontStyle.Regular, GraphicsUnit.Point);
        panel.Controls.Add(control);

        VsDocumentUtils.SetFramePropertyChecked((IVsWindowFrame)Frame, this, true);

        // Assigned here, not in the constructor; the color methods below depend on it, so they
        // must run after this line.
        iocServiceProvider = ((VsCodeComparePackage)Package).ServiceProvider;
        windowFrameListener = iocServiceProvider.Resolve<ActiveFrameProvider>();
        windowFrameListener.FrameChanged += OnFrameChanged;

        SubscribeToColorChanges(true);
        UpdateColors();
        SetCurrentStructureNavigateProvider();
      }
      catch (Exception exc)
      {
        VsOperationFailedProvider.HandleException(exc);
      }
    }

    public int OnSelectionChanged(IVsHierarchy pHierOld, uint itemidOld, IVsMultiItemSelect pMISOld, ISelectionContainer pSCOld, IVsHierarchy pHierNew, uint itemidNew, IVsMultiItemSelect pMISNew, ISelectionContainer pSCNew)
    {
      return VSConstants.S_OK;
    }

    /// <summary>
    /// Only the color subscription is removed here; the frame-change handler is removed in OnClose.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        SubscribeToColorChanges(false);
      }
    
      base.Dispose(disposing);
    }

    private void SetCurrentStructureNavigateProvider()
    {
      // Without an active document nothing is hosted and the label stays shown. The active frame's
      // own view is tried first, then the ComparePane of its parent frame.
      if (VsDocumentUtils.GetActiveDocument() != null)
      {
        var activeFrame = windowFrameListener.ActiveFrame;
        if (activeFrame != null)
        {
          IVsWindowFrame dependedFrame = VsDocumentUtils.GetParentFrame(activeFrame);
          SetStructureNavigateProvider(VsDocumentUtils.GetDocView<IStructureNavigateProvider>(activeFrame));
          if (navigateProvider == null && dependedFrame != null)
            SetStructureNavigateProvider(VsDocumentUtils.GetDocView<ComparePane>(dependedFrame));
        }
      }
    }

    /// <summary>
    /// Detaches the current provider first (events unsubscribed, navigator suppressed, control
    /// removed), so passing the same provider again re-attaches it. Null shows the label. A
    /// navigator control that already has a parent is left where it is, and a provider with no
    /// navigator yet is hosted when its Created event fires.
    /// </summary>
    private void SetStructureNavigateProvider(IStructureNavigateProvider newProvider)
    {
      if (navigateProvider != null)
      {
        navigateProvider.StructureNavigatorClosed -= StructureNavigatorClosed;
        navigateProvider.StructureNavigatorCreated -= NavigateProviderCreated;
        
        IStructureNavigator oldNavigator = navigateProvider.GetStructureNavigator();
        if (oldNavigator != null)
        {
          oldNavigator.Suppressed = true;
          panel.Controls.Remove(oldNavigator.Control);
        }
      }

      navigateProvider = newProvider;

      if (navigateProvider == null)
      {
        control.Visible = true;
        return;
      }

      navigateProvider.StructureNavigatorClosed += StructureNavigatorClosed;
      
      if (navigateProvider.GetStructureNavigator() != null)
      {
        Control navigatorControl = navigateProvider.GetStructureNavigator().Control;
        if (navigatorControl.Parent == null)
          SetCurrentStructureNavigatorControl(navigatorControl);
      }
      else
        navigateProvider.StructureNavigatorCreated += NavigateProviderCreated;
    }

    private void StructureNavigatorClosed(object sender, System.EventArgs e)
    {
      // Close events from a provider that is no longer current are ignored.
      if (sender == navigateProvider)
        SetStructureNavigateProvider(null);
    }

    /// <summary>
    /// Hides the label, docks the navigator to fill the panel and lifts its suppression.
    /// </summary>
    private void SetCurrentStructureNavigatorControl(Control newNavigatorControl)
    {
      control.Visible = false;
      newNavigatorControl.Dock = DockStyle.Fill;
      navigateProvider.GetStructureNavigator().Suppressed = false;
      panel.Controls.Add(newNavigatorControl);
    }

    /// <summary>
    /// One-shot: unsubscribes itself once the navigator exists, then hosts it.
    /// </summary>
    private void NavigateProviderCreated(object sender, System.EventArgs e)
    {
      if (navigateProvider != null)
      {
        IStructureNavigator oldNavigator = navigateProvider.GetStructureNavigator();
        if (oldNavigator != null)
        {
          navigateProvider.StructureNavigatorCreated -= NavigateProviderCreated;
          SetCurrentStructureNavigatorControl(oldNavigator.Control);
        }
      }
    }

    private void SubscribeToColorChanges(bool subscribe)
    {
      // Without a resolvable ColorProvider, the pane keeps its default colors.
      if (iocServiceProvider.CanResolve(typeof(ColorProvider)))
      {
        var cp = iocServiceProvider.Resolve<ColorProvider>();

        if (subscribe)
          cp.Changed += ColorProviderChanged;
        else
          cp.Changed -= ColorProviderChanged;
      }
    }

    private void UpdateColors()
    {
      if (iocServiceProvider.CanResolve(typeof(ColorProvider)))
      {
        var cp = iocServiceProvider.Resolve<ColorProvider>();
        panel.BackColor = cp.GetColor(ColorIndex.ComboBackground);
        control.ForeColor = cp.GetColor(ColorIndex.Foreground);
      }
    }

    private void ColorProviderChanged(object sender, EventArgs e)
    {
      UpdateColors();
    }

    public int OnClose(ref uint pgrfSaveOptions)
    {
      // Frame changes stop being followed once the window closes.
      windowFrameListener.FrameChanged -= OnFrameChanged;

      return VSConstants.S_OK;
    }

    public int OnDockableChange(int fDockable, int x, int y, int w, int h)
    {
      return VSConstants.S_OK;
    }

    public int OnMove(int x, int y, int w, int h)
    {
      return VSConstants.S_OK;
    }

    public int OnShow(int fShow)
    {
      try
      {
        // Rechecks the main frame only if more than 500 ms have passed since the previous tab
        // activation; every activation still moves the timestamp. Example: activations at 1000,
        // 1300 and 2000 ms recheck at 1000 and 2000 only.
        if (fShow == (int)__FRAMESHOW.FRAMESHOW_TabActivated)
        {
          var now = Environment.TickCount;
          if (now - lastShowTime > 500)
          {
            var mainFrame = GetMainDiffExplorerFrame();
            int isOnScreen;
            frameOnScreen = mainFrame != null && mainFrame.IsOnScreen(out isOnScreen) == VSConstants.S_OK && isOnScreen != 0;
          }
          lastShowTime = now;
        }
        
        // Hiding this window while the main frame was on screen starts or restarts the timer; any
        // other show event cancels it.
        if (fShow == (int)__FRAMESHOW.FRAMESHOW_WinHidden && frameOnScreen)
          ShowNoActivateDiffExplorerFrameTimerInit();
        else
          ShowNoActivateDiffExplorerFrameTimerStop();
      }
      catch (Exception exc)
      {
        VsOperationFailedProvider.HandleException("EOW-3", exc);
      }

      return VSConstants.S_OK;
    }

    public int OnSize(int x, int y, int w, int h)
    {
      return VSConstants.S_OK;
    }

    private void OnFrameChanged(object sender, FrameChangedEventArgs e)
    {
      // Frame changes are ignored after the main window has been destroyed.
      if (AppCloseListener.Instance.IsMainWindowDestroyed)
        return;

      try
      {
        var frame = e.NewFrame;
        var mainFrame = VsDocumentUtils.GetParentFrame(frame);

        var isMainVisualStudioRunning = AppCloseListener.Instance.IsMainWindowAlive(Process.GetCurrentProcess());

        // The frame's own view is preferred; the parent's ComparePane is a fallback only while
        // this process's main window is alive. A null frame clears the provider.
        if (frame != null)
        {
          SetStructureNavigateProvider(VsDocumentUtils.GetDocView<IStructureNavigateProvider>(frame));

          if (navigateProvider == null && mainFrame != null && isMainVisualStudioRunning)
            SetStructureNavigateProvider(VsDocumentUtils.GetDocView<ComparePane>(mainFrame));
        }
        else
          SetStructureNavigateProvider(null);
      }
      catch (Exception exc)
      {
        VsOperationFailedProvider.HandleException("EOW-4", exc);
      }
    }

    private void ShowNoActivateDiffExplorerFrameTimerInit()
    {
      // An existing timer is restarted, which resets its 100 ms wait; Stop disposes the timer, so
      // the next start builds a new one.
      if (showNoActivateTimer != null)
        showNoActivateTimer.Stop();
      else
      {
        showNoActivateTimer = new Timer();
        showNoActivateTimer.Interval = 100;
        showNoActivateTimer.Tick += ShowNoActivateDiffExplorerFrameTimerTick;
      }
      showNoActivateTimer.Start();
    }

    private void ShowNoActivateDiffExplorerFrameTimerStop()
    {
      if (showNoActivateTimer != null)
      {
        showNoActivateTimer.Dispose();
        showNoActivateTimer = null;
      }
    }
    
    private void ShowNoActivateDiffExplorerFrameTimerTick(object sender, System.EventArgs e)
    {
      try
      {
        // Stopping first makes the timer fire once; clearing frameOnScreen keeps later hides from
        // restarting it until a tab activation rechecks.
        ShowNoActivateDiffExplorerFrameTimerStop();
        
        frameOnScreen = false;

        var diffExplorerFrame = GetMainDiffExplorerFrame();

        var frame = Frame as IVsWindowFrame;

        if (frame != null && diffExplorerFrame != null)
        {
          var frameposSize = new VSSETFRAMEPOS[1];
          Guid guidSave;
          int x, y, w, h;
          frame.GetFramePos(frameposSize, out guidSave, out x, out y, out w, out h);
          // The main frame is shown without activation only when both it and this window are
          // floating.
          if (frameposSize[0] == VSSETFRAMEPOS.SFP_fFloat)
          {
            diffExplorerFrame.GetFramePos(frameposSize, out guidSave, out x, out y, out w, out h);
            if (frameposSize[0] == VSSETFRAMEPOS.SFP_fFloat)
              diffExplorerFrame.ShowNoActivate();
          }
        }
      }
      catch (Exception exc)
      {
        VsOperationFailedProvider.HandleException("EOW-1", exc);
      }
    }

    private IVsWindowFrame GetMainDiffExplorerFrame()
    {
      var uiShell = iocServiceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell;
      if (uiShell != null)
      {
        var persistenceSlot = CommandGuids.ComparisonServiceGuid;
        IVsWindowFrame mainFrame;
        // Looks up the frame by the ComparisonServiceGuid persistence slot and returns it only
        // when the call succeeds and the frame is visible; otherwise it returns null.
        if (uiShell.FindToolWindow(0x00800000u, ref persistenceSlot, out mainFrame) == VSConstants.S_OK && mainFrame != null && mainFrame.IsVisible() == VSConstants.S_OK)
          return mainFrame;
      }

      return null;
    }
  }
}
