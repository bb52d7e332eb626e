/*
 * Follows changes of the active window frame in Visual Studio and keeps compare-related state in
 * step with them. That state is the command UI contexts, outlining in each child editor of the
 * active compare pane, and font-size and word-wrap validation when focus moves into or out of a
 * compare document. The constructor subscribes to frame changes, main-window closing and global
 * option changes. The handler for LocalOptionsChanged is moved to whichever compare pane is
 * current after each frame change. Dispose detaches the frame and window-close handlers.
 */
using System;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using Devart.CodeCompare;
using Devart.Shell.Compare;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Outlining;
using Microsoft.VisualStudio.TextManager.Interop;
using EnvDTE;
using EnvDTE80;
using Devart.Common;
using Devart.Common.IoC;

namespace Devart.CodeCompare.Vs {
	internal class VsOptionsObserver : IDisposable {
		private readonly VsSelectionObserver framesObserver;

		/// <summary>
		/// Major file version of the host process's main executable.
		/// </summary>
		private int vsVersion;
		private Dictionary<string, Property> propertiesCache = new Dictionary<string, Property>();
		private Dictionary<string, string> affectedPropertyNames = new Dictionary<string, string>();
		/// <summary>
		/// True while the active frame is a compare document or one of its child frames. It gates
		/// GlobalOptionsChanged and ValidateOutlining.
		/// </summary>
		private bool isOurDocumentActive;
		/// <summary>
		/// Set when a main-window close is not cancelled. It lets the next null frame take the full
		/// path below, so the validators still run for leaving a compare document.
		/// </summary>
		private bool _isVsClosing = false;
		private IOutliningManagerService outliningManagerSvc;
		private IVsEditorAdaptersFactoryService editorAdapterFactorySvc;
		/// <summary>
		/// The pane whose LocalOptionsChanged event this observer is currently subscribed to.
		/// </summary>
		private VsFileCompareWindowPane lastFileCompareWindowPane;
		private VsOptionsValidator _optionsValidator;

		public VsOptionsObserver(IocServiceProvider serviceProvider) {
			_optionsValidator = new VsOptionsValidator();

			framesObserver = GlobalServices.ServiceProvider.Resolve<VsSelectionObserver>();
			framesObserver.FrameChanged += FrameChanged;
			AppCloseListener.Instance.MainWindowClose += Instance_MainWindowClose;
			IComponentModel componentModel = serviceProvider.GetService(typeof(SComponentModel)) as IComponentModel;
			this.editorAdapterFactorySvc = componentModel.GetService<IVsEditorAdaptersFactoryService>();
			this.outliningManagerSvc = componentModel.GetService<IOutliningManagerService>();
			vsVersion = FileVersionInfo.GetVersionInfo(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName).FileMajorPart;

			// If subscribing fails, the error is reported and the observer keeps working without
			// global option notifications.
			try {
				GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>().OptionChanged += GlobalOptionsChanged;
			}
			catch (Exception ex) {
				VsOperationFailedProvider.HandleException(ex);
			}
		}

		private void Instance_MainWindowClose(object sender, System.ComponentModel.CancelEventArgs e) {
			_isVsClosing = !e.Cancel;
		}

		private void FrameChanged(object sender, FrameChangedEventArgs e) {
			OnFrameChanged(e.OldFrame, e.NewFrame);
		}

		private void OnFrameChanged(IVsWindowFrame oldFrame, IVsWindowFrame newFrame) {
			VsFileCompareWindowPane currentPane = null;
			try
			{
				// Outside shutdown, a null frame only clears the contexts and returns.
				// isOurDocumentActive keeps its old value, while the finally block still
				// unsubscribes from the last pane because currentPane stays null.
				if (newFrame == null && !_isVsClosing)
				{
					VSUIContextTracker.Instance.ValidateContext(null);
					return;
				}

				// The closing flag is used up here, so only the first frame change after a close
				// takes this path.
				_isVsClosing = false;
				bool wasActive = isOurDocumentActive;
				isOurDocumentActive = newFrame != null && VsDocumentUtils.IsFileCompareOrChildFrame(newFrame);
				if (isOurDocumentActive)
				{
					currentPane = GetFileCompareWindowPane(newFrame);
				}

				VSUIContextTracker.Instance.ValidateContext(currentPane);

				ValidateOutlining();

				// Validators run only on a transition. Switching from one compare document to
				// another, for example, leaves wasActive and the new state both true and calls
				// neither.
				if (wasActive != isOurDocumentActive)
				{
					_optionsValidator.ValidateFontSize(isOurDocumentActive);
					_optionsValidator.ValidateWordWrap(isOurDocumentActive);
				}
			}
			finally {
				// Runs even after the early return or an exception. The LocalOptionsChanged
				// subscription moves to currentPane, or is simply dropped when currentPane is
				// null.
				if (currentPane != lastFileCompareWindowPane) {
					if (lastFileCompareWindowPane != null) {
						lastFileCompareWindowPane.LocalOptionsChanged -= LocalOptionsChanged;
					}

					lastFileCompareWindowPane = currentPane;
					if (lastFileCompareWindowPane != null) {
						lastFileCompareWindowPane.LocalOptionsChanged += LocalOptionsChanged;
					}
				}
			}

		}

		private VsFileCompareWindowPane GetFileCompareWindowPane(IVsWindowFrame frame)
		{
			if (VsDocumentUtils.IsFileCompareChildFrame(frame))
				frame = VsDocumentUtils.GetDocumentParentFrame(frame);

			return VsDocumentUtils.GetDocumentView<VsFileCompareWindowPane>(frame);
		}

		/// <summary>
		/// Font-size changes are ignored unless a compare document is active.
		/// </summary>
		private void GlobalOptionsChanged(object sender, EventArgs e) {
			if (!isOurDocumentActive)
				return;

			_optionsValidator.ProcessFontSizeChange();
		}

		private void LocalOptionsChanged(object sender, EventArgs e) {
			ValidateOutlining();
		}

		/// <summary>
		/// Reads UseOutlining from the pane's local options and applies it to the outlining manager
		/// of the WPF view behind the child frame's primary text view. Unsupported frames and
		/// missing views or managers are skipped without error.
		/// </summary>
		public void ValidateOutlining(VsFileCompareWindowPane wndPane, IVsWindowFrame childFrame) {
			if (wndPane == null || wndPane.LocalOptions == null) {
				return;
			}

			bool outliningState = wndPane.LocalOptions.UseOutlining;
			if (!VsDocumentUtils.IsFrameSupported(childFrame))
				return;

			IVsTextView vsTextView;
			VsDocumentUtils.GetCodeWindow(childFrame).GetPrimaryView(out vsTextView);
			if (vsTextView != null) {
				var textView = editorAdapterFactorySvc.GetWpfTextView(vsTextView);
				if (textView != null) {
					var manager = outliningManagerSvc.GetOutliningManager(textView);
					if (manager != null) {
						manager.Enabled = outliningState;
					}
				}
			}
		}

		/// <summary>
		/// Uses the observer's current active frame rather than event data, which is why
		/// LocalOptionsChanged can call it as well. Every child frame of the pane is updated.
		/// </summary>
		private void ValidateOutlining() {
			IVsWindowFrame frame = framesObserver.ActiveFrame;
			if (frame != null && isOurDocumentActive) {
				VsFileCompareWindowPane wndPane = GetFileCompareWindowPane(frame);
				if (wndPane != null) {
					var childFrames = wndPane.GetChildFrames();
					foreach (var childFrame in childFrames) {
						ValidateOutlining(wndPane, childFrame);
					}
				}
			}
		}

		/// <summary>
		/// Any exception from reading the automation property is swallowed and returned as null.
		/// </summary>
		private object GetValue(Property valueProperty) {
			try {
				return valueProperty.Value;
			}
			catch {
				return null;
			}
		}

		#region IDisposable Members

		public void Dispose() {
			framesObserver.FrameChanged -= FrameChanged;
			AppCloseListener.Instance.MainWindowClose -= Instance_MainWindowClose;
		}

		#endregion
	}
}
