/*
 * Keeps editor outlining and the compare option overrides in step with whichever window frame is
 * active in the shell. The constructor subscribes to three events: frame changes, main-window
 * close and global options changes. It also takes the outlining and editor adapter services from
 * the component model. On each frame change it records whether the new frame is a compare frame,
 * updates the merge UI context and reapplies outlining to every frame of the compare pane. Only
 * when focus crosses into or out of a compare frame does it toggle the font size and key
 * overrides. It moves its options-changed subscription to the current compare pane, so option
 * edits there reapply outlining.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell.Interop;
using System.Windows.Forms;
using EnvDTE;
using Devart.CodeCompare.Vs;
using System.ComponentModel;
using Devart.CodeCompare;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Devart.Common;
using Devart.Common.IoC;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Outlining;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Devart.CodeCompare.Vs {
	#region Internal classes
	internal sealed class CompareOutliningCoordinator : IDisposable {
		private readonly ActiveFrameProvider m_frameTracker;
		private int m_vsMajorVersion;
		private bool m_isCompareFrameInFocus;
		/// <summary>
		/// Set when the main window closes without being cancelled, so the next frame change with
		/// no new frame is not treated as an ordinary loss of focus. Any frame change that gets
		/// past the null check clears it again.
		/// </summary>
		private bool m_appIsClosing = false;
		Dictionary<string, Property> m_dtePropertyList = new Dictionary<string, Property>();
		Dictionary<string, string> m_dteCurrentValues = new Dictionary<string, string>();

		private IOutliningManagerService m_editorManager;
		private IVsEditorAdaptersFactoryService m_editorAdapterFactory;
		private ComparePane m_frameHandler;
		private VsOptionsValidator m_optionsValidator;

		public CompareOutliningCoordinator(IocServiceProvider serviceProvider) {
			m_optionsValidator = new VsOptionsValidator();
			m_frameTracker = ((IocContainer)GlobalServices.ServiceProvider).Resolve<ActiveFrameProvider>();
			m_frameTracker.AddFrameChangedHandler(new EventHandler<FrameChangedEventArgs>(OnFrameChanged));

			((AppCloseListenerBase)AppCloseListener.Instance).MainWindowClose += new CancelEventHandler(OnMainWindowClose);

			var componentModel = serviceProvider.GetService(typeof(SComponentModel)) as IComponentModel;
			m_editorAdapterFactory = componentModel.GetService<IVsEditorAdaptersFactoryService>();
			m_editorManager = componentModel.GetService<IOutliningManagerService>();
			// Major part of the file version of the host executable, read from the main module of
			// the current process.
			m_vsMajorVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName).FileMajorPart;

			// A failure to subscribe to option changes is passed to the shell failure handler
			// instead of aborting construction.
			try {
				((CompareOptionsBase)GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>()).OptionChanged += new CompareOptionsChangeEventHandler(OnOptionChanged);
			}
			catch(Exception ex) {
				VsOperationFailedProvider.HandleException(ex);
			}
		}

		private void OnMainWindowClose(object sender, CancelEventArgs e) {
			// A cancelled close leaves the flag false, so frame handling stays normal.
			m_appIsClosing = !e.Cancel;
		}

		private void OnFrameChanged(object sender, FrameChangedEventArgs e) {
			OnFrameChanged(e.OldFrame, e.NewFrame);
		}

		private void OnFrameChanged(IVsWindowFrame aOldFrame, IVsWindowFrame aNewFrame) {
			ComparePane vsFrame = null;
			try {
				// A null new frame during normal operation only clears the merge context. The
				// finally block still runs with vsFrame null, so any pane subscription is dropped.
				if(aNewFrame == null && !m_appIsClosing) {
					CodeCompareUIContextTracker.Instance.UpdateMergeContext(null);
					return;
				}
				// Reached either with a real frame or while the application is closing; the close
				// flag covers one event only.
				m_appIsClosing = false;

				bool oldIsCompareFrameInFocus = m_isCompareFrameInFocus;
				if(aNewFrame != null && VsDocumentUtils.IsAnyCompareFrame(aNewFrame))
					m_isCompareFrameInFocus = true;
				else
					m_isCompareFrameInFocus = false;

				if(m_isCompareFrameInFocus) {
					//FrameHandler for current aNewFrame
					vsFrame = GetCodeCompareFrame(aNewFrame);
				}

				CodeCompareUIContextTracker.Instance.UpdateMergeContext(vsFrame);

				OnCodeCompareOptionChanged();

				if(oldIsCompareFrameInFocus == m_isCompareFrameInFocus)//do not reset snap-ins for the sequent FrameChange event for one frame opening operation
					return;

				// The overrides follow the new focus state. Moving from a code editor into a
				// compare frame sets both to true, and leaving it sets both to false.
				m_optionsValidator.SetFontSizeOverride(m_isCompareFrameInFocus);
				m_optionsValidator.SetKeyValuesOverride(m_isCompareFrameInFocus);
			}
			finally {
				// Runs on every exit path, including the early returns and exceptions. The
				// previous pane is unsubscribed before the new one is subscribed, so the handler
				// is attached to at most one pane.
				if(vsFrame != m_frameHandler) {
					if(m_frameHandler != null)
						m_frameHandler.RemoveOptionsChangedHandler(FrameHandler_OptionChanged);
					m_frameHandler = vsFrame;
					if(m_frameHandler != null)
						m_frameHandler.AddOptionsChangedHandler(FrameHandler_OptionChanged);
				}
			}
		}

		/// <summary>
		/// A nested compare frame is resolved to its parent, so the pane is read from the outer
		/// document frame.
		/// </summary>
		ComparePane GetCodeCompareFrame(IVsWindowFrame aVsFrame) {
			if(VsDocumentUtils.HasNestedCompareFrame(aVsFrame))
				aVsFrame = VsDocumentUtils.GetParentFrame(aVsFrame);
			return VsDocumentUtils.GetDocView<ComparePane>(aVsFrame);
		}

		/// <summary>
		/// Global option changes resync the font size only while a compare frame has focus.
		/// </summary>
		private void OnOptionChanged(object sender, EventArgs e) {
			if(m_isCompareFrameInFocus)
				m_optionsValidator.SyncFontSize();
		}

		private void FrameHandler_OptionChanged(object sender, EventArgs e) {
			OnCodeCompareOptionChanged();
		}

		/// <summary>
		/// Enables or disables outlining on the primary view of one frame, following the pane's
		/// UseOutlining option. Nothing happens when the pane or its options are missing, the frame
		/// is not ready, or any adapter lookup yields null.
		/// </summary>
		public void ApplyOutlining(ComparePane aFrameHandler, IVsWindowFrame aFrame) {
			if(aFrameHandler == null || aFrameHandler.GetOptions() == null)
				return;
			bool useOutlining = ((TextCompareOptions)aFrameHandler.GetOptions()).UseOutlining;

			if(!VsDocumentUtils.IsCompareFrameReady(aFrame))
				return;

			IVsTextView aVsTextView;
			VsDocumentUtils.GetCodeWindow(aFrame).GetPrimaryView(out aVsTextView);
			if(aVsTextView != null) {
				IWpfTextView textView = m_editorAdapterFactory.GetWpfTextView(aVsTextView);
				if(textView != null) {
					IOutliningManager manager = m_editorManager.GetOutliningManager(textView);
					if(manager != null)
						manager.Enabled = useOutlining;
				}
			}
		}

		/// <summary>
		/// Reapplies outlining to every frame of the active compare pane. It is skipped when no
		/// frame is active or focus is outside a compare frame.
		/// </summary>
		private void OnCodeCompareOptionChanged() {
			IVsWindowFrame wf = m_frameTracker.GetActiveFrame();
			if(wf == null || !m_isCompareFrameInFocus)
				return;
			ComparePane document = GetCodeCompareFrame(wf);
			if(document != null) {
				foreach(IVsWindowFrame aVsFrame in document.GetWindowFrames()) {
					ApplyOutlining(document, aVsFrame);
				}
			}
		}

		/// <summary>
		/// Reads a DTE property value and returns null when the read throws.
		/// </summary>
		private object GetValue(Property aProperty) {
			try {
				return aProperty.Value;
			}
			catch {
				return null;
			}
		}

		#region IDisposable Members
		/// <summary>
		/// Unsubscribes from the frame-change and main-window-close events.
		/// </summary>
		public void Dispose() {
			m_frameTracker.RemoveFrameChangedHandler(new EventHandler<FrameChangedEventArgs>(OnFrameChanged));
			((AppCloseListenerBase)AppCloseListener.Instance).MainWindowClose -= new CancelEventHandler(OnMainWindowClose);
		}
		#endregion

	}
	#endregion
}
