/*
 * Subscribes to the shell's selection events and turns them into two events. FrameChanged fires
 * when the active document frame changes, and SolutionExplorerSelectionChanged fires when the
 * selection changes while Solution Explorer is the active window. The constructor registers with
 * the monitor-selection service and keeps the returned cookie, and Dispose unregisters with that
 * cookie. The last reported frame is remembered so ActiveFrame can answer without asking the
 * shell.
 */
using Devart.Shell.Compare;
using System;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.Common.IoC;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;

namespace Devart.CodeCompare.Vs
{
    class VsSelectionObserver : IVsSelectionEvents, IDisposable
    {
        private readonly IVsMonitorSelection pVsMonitorSelection;
        /// <summary>
        /// Zero means not registered. Dispose checks it so that unregistering happens at most once.
        /// </summary>
        private uint observerCookie = 0;
        private IVsWindowFrame activeFrame;

        public event EventHandler<FrameChangedEventArgs> FrameChanged;
        public event EventHandler SolutionExplorerSelectionChanged;

        /// <summary>
        /// The new frame is stored before handlers run, so handlers that read ActiveFrame already
        /// see it. The handler list is copied to a local so an unsubscribe between the check and
        /// the call cannot leave it null.
        /// </summary>
        private void OnFrameChanged(IVsWindowFrame oldFrame, IVsWindowFrame newFrame)
        {
            try
            {
                activeFrame = newFrame;

                EventHandler<FrameChangedEventArgs> tmp = FrameChanged;
                if (tmp != null)
                    tmp(this, new FrameChangedEventArgs(oldFrame, newFrame));
            }
            catch (Exception e)
            {
                VsOperationFailedProvider.HandleException("DocumentsObserver", e);
            }
        }

        /// <summary>
        /// Failures in the service lookup or registration are handed to the handler rather than
        /// thrown, so construction always completes.
        /// </summary>
        public VsSelectionObserver(IocServiceProvider serviceProvider)
        {
            try
            {
                pVsMonitorSelection = serviceProvider.GetService(typeof(SVsShellMonitorSelection)) as IVsMonitorSelection;
                ErrorHandler.ThrowOnFailure(pVsMonitorSelection.AdviseSelectionEvents(this, out observerCookie));
            }
            catch (Exception e)
            {
                VsOperationFailedProvider.HandleException(e);
            }
        }

        #region IVsSelectionEvents
        int IVsSelectionEvents.OnCmdUIContextChanged(uint dwCmdUICookie, int fActive)
        {
            // Command UI context changes are not used.
            return VSConstants.S_OK;
        }

        int IVsSelectionEvents.OnElementValueChanged(uint elementid, object varValueOld, object varValueNew)
        {
            try
            {
                // Element changes that arrive after the main window is gone are ignored.
                if (AppCloseListener.Instance.IsMainWindowDestroyed)
                    return VSConstants.S_OK;

                // Only the document-frame element is forwarded. The as-casts turn values that are
                // not frames into null.
                if (elementid == (uint)VSConstants.VSSELELEMID.SEID_DocumentFrame)
                    OnFrameChanged(varValueOld as IVsWindowFrame, varValueNew as IVsWindowFrame);
            }
            catch (Exception e)
            {
                VsOperationFailedProvider.HandleException("VsOptionsObserverElementValueChanged", e);
            }

            return VSConstants.S_OK;
        }

        int IVsSelectionEvents.OnSelectionChanged(IVsHierarchy pHierOld, uint itemidOld, IVsMultiItemSelect pMISOld, ISelectionContainer pSCOld, IVsHierarchy pHierNew, uint itemidNew, IVsMultiItemSelect pMISNew, ISelectionContainer pSCNew)
        {
            try
            {
                var dte = VsUtils.DTE;
                // Reading ActiveWindow can throw. That exception is swallowed and treated as
                // having no active window, so no event is raised.
                if (dte is EnvDTE80.DTE2 dte2)
                {
                    EnvDTE.Window activeWindow = null;
                    try
                    {
                        activeWindow = dte2.ActiveWindow;
                    }
                    catch { }

                    if (activeWindow != null && activeWindow.Type == EnvDTE.vsWindowType.vsWindowTypeSolutionExplorer
                        && SolutionExplorerSelectionChanged != null)
                        SolutionExplorerSelectionChanged(this, EventArgs.Empty);
                }
            }
            catch (Exception e)
            {
                VsOperationFailedProvider.HandleException("VsOptionsObserverSelectionChanged", e);
            }

            return VSConstants.S_OK;
        }

        #endregion IVsSelectionEvents

        #region IDisposable

        public void Dispose()
        {
            try
            {
                if (observerCookie != 0)
                {
                    // The cookie is reset only after a successful unregister, so a second Dispose
                    // does nothing. If unregistering fails, the error is traced and the cookie is
                    // kept.
                    ErrorHandler.ThrowOnFailure(pVsMonitorSelection.UnadviseSelectionEvents(observerCookie));
                    observerCookie = 0;
                }
            }
            catch (Exception e)
            {
                Common.Tracer.WriteError(e);
            }
        }
        #endregion IDisposable
         /// <summary>
         /// Prefers the frame from the last change event. Before any event, or after one that
         /// reported null, it falls back to VsDocumentUtils for the active document's frame.
         /// </summary>
         public IVsWindowFrame ActiveFrame
        {
            get
            {
                if (activeFrame != null)
                    return activeFrame;
                return VsDocumentUtils.FrameOfActiveDocument;
            }
        }

        public IVsMonitorSelection MonitorSelection
        {
            get { return pVsMonitorSelection; }
        }
   }
}
