/*
 * Hosts the structure navigator control of the active comparison document in a tool window, and
 * shows a placeholder label when there is none. Once the window is created, it subscribes to the
 * selection observer's frame changes and to the color provider. Each frame change runs
 * HostNavigator, which detaches the previous provider's control and events, then attaches the new
 * one's, waiting for a created event if the control does not exist yet. Show notifications record
 * whether Solution Explorer was visible at tab activation. When this pane is later hidden, a short
 * timer brings Solution Explorer back without activating it if both windows are docked.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Utilities;
using Devart.Common;
using Devart.Common.IoC;
using Devart.CodeCompare;
using Devart.Shell.Compare;

namespace Devart.CodeCompare.Vs
{
    [Guid(GuidString)]
    public class VsStructureNavigatorPane : ToolWindowPane, IVsWindowFrameNotify3
    {
        public const string GuidString = "D58D3D87-862E-47e9-9B82-D4C6F9186D92";

        IocServiceProvider _serviceProvider;
        VsSelectionObserver _framesObserver;
        /// <summary>
        /// Provider whose navigator is currently hosted; its events are subscribed only while it is
        /// stored here.
        /// </summary>
        IStructureNavigateProvider _navigateProvider;
        Control _windowControl;
        EmptyLabel _emptyLabel;
        Timer _deactivationTimer;
        /// <summary>
        /// Environment.TickCount of the last tab activation, used to ignore activations that follow
        /// within 500 ms.
        /// </summary>
        int _tabActivationTimeStamp;
        /// <summary>
        /// Whether Solution Explorer was on screen at the last counted tab activation; it arms the
        /// deactivation timer when this pane is hidden.
        /// </summary>
        bool _solutionExplorerWasActive;

        public VsStructureNavigatorPane()
        {
            try
            {
                // Any exception is reported and construction continues, so fields set after the
                // failing step stay null.
                BitmapResourceID = 300 + VsUtils.GetResourcesSuffix();
                BitmapIndex = 14;

                Caption = "Difference Explorer";
                ToolBar = new CommandID(GuidList.GuidCodeCompareCmdSet, 20480);
                ToolBarLocation = (int)VSTWT_LOCATION.VSTWT_TOP;

                // With per-monitor DPI awareness on, the host control is created inside a
                // system-aware DPI scope, so its window takes that awareness context.
                if (DpiAwareness.IsPerMonitorAwarenessEnabled)
                {
                    using (DpiAwareness.EnterDpiScope(DpiAwarenessContext.SystemAware))
                    {
                        _windowControl = new Control();
                    }
                }
                else
                    _windowControl = new Control();

                _emptyLabel = new EmptyLabel();
            }
            catch (Exception ex)
            {
                VsOperationFailedProvider.HandleException(ex);
            }
        }

        public override IWin32Window Window
        {
            get { return _windowControl; }
        }
            
        /// <summary>
        /// Order matters: _serviceProvider must be set before the color subscription and
        /// UpdateColors, which resolve through it, and CheckOnShow comes last so the current
        /// document is hosted right away.
        /// </summary>
        public override void OnToolWindowCreated()
        {
            try
            {
                base.OnToolWindowCreated();
            
                // The label starts 32 pixels down and fills the remaining height; its anchors keep
                // it sized as the window resizes.
                _emptyLabel.Location = new Point(0, 32);
                _emptyLabel.Size = new Size(_windowControl.Width, _windowControl.Height - 32);

                _windowControl.Font = new Font("Tahoma", 8f, FontStyle.Regular, GraphicsUnit.Point);
                _windowControl.Controls.Add(_emptyLabel);

                VsDocumentUtils.SetDocumentViewHelper((IVsWindowFrame)Frame, this, true);

                _serviceProvider = ((VsCodeComparePackage)Package).ServiceProvider;
                _framesObserver = _serviceProvider.Resolve<VsSelectionObserver>();
                _framesObserver.FrameChanged += FrameChanged;

                SetColorProviderSubscription(true);
                UpdateColors();

                CheckOnShow();
            }
            catch (Exception ex)
            {
                VsOperationFailedProvider.HandleException(ex);
            }
        }

        public int OnSelectionChanged(IVsHierarchy pHierOld, uint itemidOld, IVsMultiItemSelect pMISOld, ISelectionContainer pSCOld, IVsHierarchy pHierNew, uint itemidNew, IVsMultiItemSelect pMISNew, ISelectionContainer pSCNew)
        {
            return VSConstants.S_OK;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the color subscription is released here; the frame-change subscription is
                // dropped in OnClose.
                SetColorProviderSubscription(false);
            }
                
            base.Dispose(disposing);
        }

        /// <summary>
        /// Hosting at first show: the active frame's own view is tried as a provider, and if it has
        /// none, the file-compare pane of its parent frame is tried. The first HostNavigator call
        /// may show the label before the second call replaces it.
        /// </summary>
        void CheckOnShow()
        {
            if (VsDocumentUtils.ActiveDocument != null)
            {
                IVsWindowFrame frame = _framesObserver.ActiveFrame;
                if (frame != null)
                {
                    IVsWindowFrame parent = VsDocumentUtils.GetDocumentParentFrame(frame);
                    HostNavigator(VsDocumentUtils.GetDocumentView<IStructureNavigateProvider>(frame));
                   
                    if (_navigateProvider == null && parent != null)
                    {
                        HostNavigator(VsDocumentUtils.GetDocumentView<VsFileCompareWindowPane>(parent));
                    }
                }
            }
        }

        /// <summary>
        /// Detaches the current provider by unsubscribing, suppressing its navigator and removing
        /// its control, then attaches the new one. A null provider shows the label. An existing
        /// navigator is hosted at once; otherwise hosting waits for StructureNavigatorCreated.
        /// </summary>
        void HostNavigator(IStructureNavigateProvider newNavigateProvider)
        {
            if (_navigateProvider != null)
            {
                _navigateProvider.StructureNavigatorClosed -= NavigateProviderClosed;
                _navigateProvider.StructureNavigatorCreated -= StructureNavigatorCreated;
                    
                var navigator = _navigateProvider.GetStructureNavigator();
                if (navigator != null)
                {
                    navigator.Suppressed = true;
                    _windowControl.Controls.Remove(navigator.Control);
                }
            }

            _navigateProvider = newNavigateProvider;

            if (_navigateProvider == null)
            {
                _emptyLabel.Visible = true;
                return;
            }

            _navigateProvider.StructureNavigatorClosed += NavigateProviderClosed;

            if (_navigateProvider.GetStructureNavigator() != null)
            {
                Control control = _navigateProvider.GetStructureNavigator().Control;

                // A control that already has a parent is left where it is, and the label's
                // visibility is not changed.
                if (control.Parent == null)
                {
                    HostNavigatorControl(control);
                }
            }
            else
                _navigateProvider.StructureNavigatorCreated += StructureNavigatorCreated;
        }

        void NavigateProviderClosed(object sender, EventArgs e)
        {
            // Closing events from any provider other than the current one are ignored.
            if (sender == (object)_navigateProvider)
            {
                HostNavigator(null);
            }
        }

        void HostNavigatorControl(Control control)
        {
            _emptyLabel.Visible = false;
            control.Dock = DockStyle.Fill;

            // Suppressed is cleared while hosted and set again when the provider is detached.
            _navigateProvider.GetStructureNavigator().Suppressed = false;
            _windowControl.Controls.Add(control);
        }

        void StructureNavigatorCreated(object sender, EventArgs e)
        {
            if (_navigateProvider != null)
            {
                IStructureNavigator navigator = _navigateProvider.GetStructureNavigator();

                if (navigator != null)
                {
                    // The handler unsubscribes only once a navigator exists, so an event raised
                    // before that keeps it waiting.
                    _navigateProvider.StructureNavigatorCreated -= StructureNavigatorCreated;
                    HostNavigatorControl(navigator.Control);
                }
            }
        }

        void SetColorProviderSubscription(bool subscribe)
        {
            if (_serviceProvider.CanResolve(typeof(ColorProvider)))
            {
                var colorProvider = _serviceProvider.Resolve<ColorProvider>();
                if (subscribe)
                {
                    colorProvider.Changed += ColorProviderChanged;
                }
                else
                {
                    colorProvider.Changed -= ColorProviderChanged;
                }
            }
        }

        void UpdateColors()
        {
            if (!_serviceProvider.CanResolve(typeof(ColorProvider)))
                return;
            ColorProvider colorProvider = _serviceProvider.Resolve<ColorProvider>();
            _windowControl.BackColor = colorProvider.GetColor(ColorIndex.BackgroundColor);
            _emptyLabel.ForeColor = colorProvider.GetColor(ColorIndex.EmptyLabelColor);
        }

        void ColorProviderChanged(object sender, EventArgs e)
        {
            UpdateColors();
        }

        #region IVsWindowFrameNotify3 Members

        /// <summary>
        /// Stops following frame changes when the tool window closes.
        /// </summary>
        public int OnClose(ref uint pgrfSaveOptions)
        {
            _framesObserver.FrameChanged -= FrameChanged;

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

        /// <summary>
        /// On tab activation more than 500 ms after the previous one, it records whether Solution
        /// Explorer is on screen. The timestamp is updated on every activation, so activations at 0
        /// and 300 ms keep the state recorded at 0. A later WinHidden with the flag set starts the
        /// timer, and any other show notification stops it.
        /// </summary>
        public int OnShow(int fShow)
        {
            try
            {
                if (fShow == (int)__FRAMESHOW.FRAMESHOW_TabActivated)
                {
                    int curTimeStamp = Environment.TickCount;

                    // Int subtraction wraps in the default unchecked context, so the difference
                    // stays correct when TickCount wraps past int.MaxValue.
                    if (curTimeStamp - _tabActivationTimeStamp > 500)
                    {
                        var slnFrameTool = FindSolutionExplorerFrame();
                        _solutionExplorerWasActive = slnFrameTool != null && (slnFrameTool.IsOnScreen(out int onScreen) == VSConstants.S_OK && onScreen != 0) ? true : false;
                    }
   
                    _tabActivationTimeStamp = curTimeStamp;
                }

                if (fShow == (int)__FRAMESHOW.FRAMESHOW_WinHidden && _solutionExplorerWasActive)
                {
                    StartDeactivationTimer();
                }
                else
                {
                    StopDeactivationTimer();
                }
            }
            catch (Exception ex)
            {
                VsOperationFailedProvider.HandleException("VsStructureNavigatorPane.OnShow", ex);
            }

            return VSConstants.S_OK;
        }

        public int OnSize(int x, int y, int w, int h)
        {
            return VSConstants.S_OK;
        }

        #endregion

        /// <summary>
        /// Mirrors CheckOnShow for each frame change, but tries the parent's file-compare pane only
        /// while the main window is alive; a null frame shows the label. Nothing happens once the
        /// main window is destroyed.
        /// </summary>
        private void FrameChanged(object sender, FrameChangedEventArgs e)
        {
            if (AppCloseListener.Instance.IsMainWindowDestroyed)
                return;
            try
            {
                IVsWindowFrame frame = e.NewFrame;
                IVsWindowFrame parent = VsDocumentUtils.GetDocumentParentFrame(frame);
                bool isAlive = AppCloseListener.Instance.IsMainWindowAlive(System.Diagnostics.Process.GetCurrentProcess());
                if (frame != null)
                {
                    HostNavigator(VsDocumentUtils.GetDocumentView<IStructureNavigateProvider>(frame));

                    if (_navigateProvider == null && parent != null && isAlive)
                    {
                        HostNavigator(VsDocumentUtils.GetDocumentView<VsFileCompareWindowPane>(parent));
                    }
                }
                else
                {
                    HostNavigator(null);
                }
            }
            catch (Exception ex)
            {
                VsOperationFailedProvider.HandleException("VsStructureNavigatorPaneFrameChanged", ex);
            }
        }

        #region Deactivation


        /// <summary>
        /// Reuses the existing timer, restarting its 100 ms countdown, or creates one on first use.
        /// </summary>
        private void StartDeactivationTimer()
        {
            if (_deactivationTimer != null)
                _deactivationTimer.Stop();
            else
            {
                _deactivationTimer = new Timer();
                _deactivationTimer.Interval = 100;
                _deactivationTimer.Tick += DeactivationTimer_Tick;
            }

            _deactivationTimer.Start();
        }

        private void StopDeactivationTimer()
        {
            // The timer is disposed rather than stopped, so the next start creates a fresh one.
            if (_deactivationTimer != null)
            {
                _deactivationTimer.Dispose();
                _deactivationTimer = null;
            }
        }

        /// <summary>
        /// Runs once, since it stops the timer and clears the flag first. It shows Solution
        /// Explorer without activating it only if that window and this pane both report a docked
        /// position; otherwise it does nothing.
        /// </summary>
        private void DeactivationTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                StopDeactivationTimer();
                _solutionExplorerWasActive = false;

                IVsWindowFrame slnFrameTool = FindSolutionExplorerFrame();
                IVsWindowFrame frame = Frame as IVsWindowFrame;

                if (
                    frame != null && 
                    slnFrameTool != null)
                {
                    // GetFramePos fills this one-element array with the position kind; the other
                    // outputs are not used.
                    VSSETFRAMEPOS[] frameState = new VSSETFRAMEPOS[1];
                    Guid dummy; int iDummy;
                    frame.GetFramePos(frameState, out dummy, out iDummy, out iDummy, out iDummy, out iDummy);
                    if (frameState[0] == VSSETFRAMEPOS.SFP_fDock)
                    {
                        slnFrameTool.GetFramePos(frameState, out dummy, out iDummy, out iDummy, out iDummy, out iDummy);
                        if (frameState[0] == VSSETFRAMEPOS.SFP_fDock)
                        {
                            slnFrameTool.ShowNoActivate();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                VsOperationFailedProvider.HandleException("VsStructureNavigatorPane.Tick", ex);
            }
        }

        /// <summary>
        /// Returns the Solution Explorer frame only if FindToolWindow succeeds and IsVisible
        /// returns S_OK; otherwise it returns null, which callers treat as "not active".
        /// </summary>
        private IVsWindowFrame FindSolutionExplorerFrame()
        {
            IVsUIShell uiShell = _serviceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell;
            if (uiShell != null)
            {
                var iid = GuidList.SolutionExplorerGuid;
                if (uiShell.FindToolWindow(
                    8388608u,
                    ref iid,
                    out var windowFrame) == VSConstants.S_OK
                    && windowFrame != null && (windowFrame.IsVisible() == VSConstants.S_OK))
                {
                    return windowFrame;
                }
            }

            return null;
        }

        #endregion
    }
}
