/*
 * Turns two Visual Studio command UI contexts, one for file comparison and one for merging, on or
 * off through the shell's selection monitor, so that commands bound to those contexts appear or
 * disappear. A single shared instance resolves each context GUID to a cookie on first use and
 * keeps it for later calls. ValidateContext sets both contexts from a given compare pane.
 * ValidateMergeContext works out the merge state again from the active document frame.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Outlining;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.ComponentModelHost;
using Devart.CodeCompare;

namespace Devart.CodeCompare.Vs {
	internal class VSUIContextTracker : IUIContextTracker {
		public static readonly VSUIContextTracker Instance = new VSUIContextTracker();
		/// <summary>
		/// Cookie cache keyed by context GUID. An entry is added the first time SetContext succeeds
		/// for that context, and entries are never removed.
		/// </summary>
		private readonly Dictionary<Guid, uint> _contexts;

		private VSUIContextTracker() {
			_contexts = new Dictionary<Guid, uint>();
		}

		/// <summary>
		/// A null pane switches both contexts off. Otherwise the compare context is switched on and
		/// the merge context follows the pane's ShowMergeCommands.
		/// </summary>
		public void ValidateContext(VsFileCompareWindowPane compareWindowPane) {
			if (compareWindowPane == null) {
				SetCompareContext(false);
				SetMergeContext(false);
				return;
			}
			
			SetCompareContext(true);

			SetMergeContext(compareWindowPane.ShowMergeCommands);
		}

		/// <summary>
		/// Unlike ValidateContext, this leaves both contexts unchanged when the active document is
		/// not a compare pane.
		/// </summary>
		public void ValidateMergeContext() {
			VsFileCompareWindowPane currentPane = null;
			var activeFrame = VsDocumentUtils.FrameOfActiveDocument;
			if (activeFrame != null) {
				// A child frame of a compare document does not host the pane itself, so the lookup
				// climbs to its parent frame first.
				if (VsDocumentUtils.IsFileCompareChildFrame(activeFrame)) {
					activeFrame = VsDocumentUtils.GetDocumentParentFrame(activeFrame);
				}

				currentPane = VsDocumentUtils.GetDocumentView<VsFileCompareWindowPane>(activeFrame);
			}

			if (currentPane != null) {
				SetMergeContext(currentPane.ShowMergeCommands);
			}
		}

		private void SetMergeContext(bool isActive) {
			SetContext(GuidList.GuidCodeMergingUIContext, isActive);
		}

		private void SetCompareContext(bool isActive) {
			SetContext(GuidList.GuidFileCompareUIContext, isActive);
		}

		private void SetContext(Guid context, bool isActive) {
			var selectionObserver = GlobalServices.ServiceProvider.Resolve<VsSelectionObserver>();
			// Without a selection monitor no cookie can be obtained, so the request is dropped
			// silently.
			if (selectionObserver.MonitorSelection == null)
				return;

			// A cookie of 0 means none is available. A failed lookup is reset to 0 so that the set
			// step below is skipped.
			uint cookie = 0;
			try {
				if (!_contexts.TryGetValue(context, out cookie)) {
					ErrorHandler.ThrowOnFailure(selectionObserver.MonitorSelection.GetCmdUIContextCookie(ref context, out cookie));
					_contexts.Add(context, cookie);
				}
			}
			catch (Exception ex) {
				cookie = 0;
				VsOperationFailedProvider.HandleException("VsOptionsObserverValidateContext1", ex);
			}

			if (cookie != 0) {
				try {
					// The shell takes 1 to activate the context and 0 to deactivate it.
					selectionObserver.MonitorSelection.SetCmdUIContext(cookie, isActive ? 1 : 0);
				}
				catch (Exception ex) {
					VsOperationFailedProvider.HandleException("VsOptionsObserverValidateContext2", ex);
				}
			}
		}
	}
}
