/*
 * Shares one outline tracker per text buffer among the editor adapters that show it. It turns
 * outlining and scroll activity into collapse and region-scan notifications for those editors.
 * Attach finds or builds the tracker, taking a region provider from the WPF outlining manager or,
 * failing that, from the hidden text session. Detach unregisters an editor and drops the tracker
 * once no editors remain. Only the first bound editor's text and scroll events are watched, and a
 * change in its vertical scroll position notifies all editors. Outlining changes restart a
 * one-second timer; when it fires, every editor is told the region scan is complete.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Outlining;
using Devart.Shell.TextCompare;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.ComponentModelHost;
using System.Windows.Forms;
using Devart.Shell;
using System.ComponentModel;
using Devart.Common;
using Devart.CodeCompare.Vs;

namespace Devart.CodeCompare.Vs {
	internal sealed class EditorOutlineTracker {
		/// <summary>
		/// Keyed by text buffer. Only trackers whose provider reports native outlining are stored,
		/// so other buffers get a new tracker for each newly attached editor and are not found by
		/// the change handler.
		/// </summary>
		private static readonly Dictionary<IVsTextLines, EditorOutlineTracker> editorManagers = new Dictionary<IVsTextLines, EditorOutlineTracker>();
		/// <summary>
		/// Maps each attached editor adapter to its tracker and keeps the same adapter from being
		/// bound twice.
		/// </summary>
		private static readonly Dictionary<VsEditorAdapter, EditorOutlineTracker> editorAdapters = new Dictionary<VsEditorAdapter, EditorOutlineTracker>();
		/// <summary>
		/// Editors bound to this tracker. Element 0 is the only one whose text and scroll events
		/// are subscribed.
		/// </summary>
		private readonly List<VsEditorAdapter> vsEditorList = new List<VsEditorAdapter>();
		private readonly IVsTextLines docData;
		private readonly HiddenRegionsBase outlinerAdapter;
		/// <summary>
		/// Timer used to wait for outlining changes to settle; null means the tracker is idle.
		/// </summary>
		private Timer scrollTracker;
		/// <summary>
		/// Last vertical scroll value seen from the watched editor; starts at 0.
		/// </summary>
		private int scrollTop;

		private EditorOutlineTracker(IVsTextLines aDocData, HiddenRegionsBase aVsOutlinerAdapter) {
			docData = aDocData;
			outlinerAdapter = aVsOutlinerAdapter;
		}

		public bool IsIdle() {
			return scrollTracker == null;
		}

		private bool HasVsEditors() {
			return vsEditorList.Count > 0;
		}

		public static EditorOutlineTracker Attach(VsEditorAdapter aVsEditor) {
			try {
				IVsTextLines textLines = aVsEditor.DocData;
				EditorOutlineTracker result;
				if(!editorManagers.TryGetValue(textLines, out result)) {
					HiddenRegionsBase aVsOutlinerAdapter = EditorOutlineTracker.CreateOutliner(aVsEditor);
					// No provider could be built from either source, so the editor is not attached
					// and null is returned.
					if(aVsOutlinerAdapter == null)
						return null;
					if(!editorManagers.TryGetValue(textLines, out result)) {
						result = new EditorOutlineTracker(textLines, aVsOutlinerAdapter);
						result.outlinerAdapter.AddChangeListener(VsOutliningChangedEvent);
						if(aVsOutlinerAdapter.IsNativeOutlining())
							editorManagers.Add(textLines, result);
					}
				}

				if(!editorAdapters.ContainsKey(aVsEditor)) { // Register only once
					editorAdapters.Add(aVsEditor, result);
					result.BindVsEditorAdapter(aVsEditor);
				}

				return result;
			}
			catch(Exception ex) {
				Tracer.WriteError(ex);
				// Errors are traced and then rethrown unchanged; the other methods below handle
				// errors the same way.
				throw;
			}
		}

		public static void Detach(VsEditorAdapter aVsEditor) {
			try {
				EditorOutlineTracker vsEditorManager;
				if(!editorAdapters.TryGetValue(aVsEditor, out vsEditorManager))
					return;
				editorAdapters.Remove(aVsEditor);
				vsEditorManager.UnbindVsEditorAdapter(aVsEditor);
				// The tracker stays registered for its buffer while any editor is still bound.
				if(!vsEditorManager.HasVsEditors()) {
					vsEditorManager.outlinerAdapter.RemoveChangeListener(VsOutliningChangedEvent);
					editorManagers.Remove(vsEditorManager.docData);
				}
			}
			catch(Exception ex) {
				Tracer.WriteError(ex);
				throw;
			}
		}

		/// <summary>
		/// First refreshes notifications against the first editor's scroll position, then returns
		/// the provider's hidden regions. Any failure is traced and an empty list is returned
		/// instead.
		/// </summary>
		public IList<ICollapsableRegion> GetCollapsableRegions() {
			try {
				if(vsEditorList.Count > 0)
					AfterOutliningStateChanged(vsEditorList[0]);

				return this.outlinerAdapter.GetHiddenRegions();
			}
			catch(Exception ex) {
				Tracer.WriteError(ex);
			}

			return new List<ICollapsableRegion>();
		}

		/// <summary>
		/// Prefers the WPF outlining manager of the editor's primary view and falls back to the
		/// text manager's hidden text session. Returns null if neither can be obtained.
		/// </summary>
		private static HiddenRegionsBase CreateOutliner(VsEditorAdapter vsEditor) {
			HiddenRegionsBase result = null;

			var componentModel = vsEditor.ServiceProvider.GetService(typeof(SComponentModel)) as IComponentModel;
			var editorFactory = componentModel.GetService<IVsEditorAdaptersFactoryService>();
			vsEditor.DocView.GetPrimaryView(out IVsTextView textView);
			IWpfTextView wpfTextView = editorFactory.GetWpfTextView(textView);
			if(wpfTextView != null) {
				IOutliningManager outliningManager = componentModel.GetService<IOutliningManagerService>().GetOutliningManager(wpfTextView);
				if(outliningManager != null) {
					result = new OutliningRegionProvider(vsEditor.DocData, wpfTextView.TextBuffer, outliningManager);
					return result;
				}
			}

			var hiddenTextManager = vsEditor.ServiceProvider.GetService(typeof(SVsTextManager)) as IVsHiddenTextManager;
			if(hiddenTextManager != null) {
				IVsTextLines aDocData = vsEditor.DocData;
				IVsHiddenTextSession aVsHiddenTextSession = null;
				if(hiddenTextManager.GetHiddenTextSession(aDocData, out aVsHiddenTextSession) == VSConstants.S_OK && aVsHiddenTextSession != null) {
					result = new HiddenRegionProvider(aDocData, aVsHiddenTextSession);
				}
			}
			return result;
		}

		/// <summary>
		/// Handles an outlining change from a provider: finds the tracker through the provider's
		/// text buffer and restarts its timer.
		/// </summary>
		private static void VsOutliningChangedEvent(object sender, EventArgs e) {
			HiddenRegionsBase outlinerAdapter = sender as HiddenRegionsBase;
			if(outlinerAdapter != null) {
				EditorOutlineTracker vsEditorManager;
				editorManagers.TryGetValue(outlinerAdapter.GetTextLines(), out vsEditorManager);
				if(vsEditorManager != null) {
					vsEditorManager.StartScroll();
				}
			}
		}

		/// <summary>
		/// Fires only once, because the timer is disposed before editors are notified, which makes
		/// the tracker idle again.
		/// </summary>
		private void OnScroll_Tick(object sender, EventArgs e) {
			this.KillScrollTracker();
			this.NotifyRegionScanCompleted();
		}

		/// <summary>
		/// Each call restarts the 1000 ms interval. A burst of changes at 0, 300 and 600 ms
		/// therefore produces a single tick at 1600 ms.
		/// </summary>
		private void StartScroll() {
			if(scrollTracker == null) {
				scrollTracker = new Timer();
				scrollTracker.Interval = 1000;
				scrollTracker.Tick += OnScroll_Tick;
			}
			else
				scrollTracker.Stop();

			try {
				scrollTracker.Start();
			}
			catch(Win32Exception) { }
		}

		private void KillScrollTracker() {
			if(scrollTracker != null) {
				scrollTracker.Dispose();
				scrollTracker = null;
			}
		}

		private void BindVsEditorAdapter(VsEditorAdapter vsEditor) {
			try {
				vsEditorList.Add(vsEditor);

				// Events are subscribed only for the first editor; editors added later receive
				// notifications but are not watched. Binding the first editor also starts an
				// initial scan timer.
				if(vsEditorList.Count == 1) {
					vsEditor.TextChanged += OnTextChanged;
					vsEditor.ScrollChanged += OnScrollChanged;
					StartScroll();
				}
			}
			catch(Exception ex) {
				Tracer.WriteError(ex);
				throw;
			}
		}

		private void UnbindVsEditorAdapter(VsEditorAdapter vsEditor) {
			try {
				int index = vsEditorList.IndexOf(vsEditor);
				vsEditorList.RemoveAt(index);

				// When the watched first editor leaves, its handlers move to the new first editor.
				// If no editors remain, the timer is disposed.
				if(index == 0) {
					vsEditor.TextChanged -= OnTextChanged;
					vsEditor.ScrollChanged -= OnScrollChanged;

					if(vsEditorList.Count > 0) {
						vsEditorList[0].TextChanged += OnTextChanged;
						vsEditorList[0].ScrollChanged += OnScrollChanged;
					}
					else
						KillScrollTracker();
				}
			}
			catch(Exception ex) {
				Tracer.WriteError(ex);
				throw;
			}
		}

		private void OnTextChanged(ITextEditor textEditor_, TextChangedEventArgs e_) {
			// Text edits clear the provider flag even when the scroll position has not changed.
			if(this.outlinerAdapter != null)
				this.outlinerAdapter.ClearFlag();
			AfterOutliningStateChanged(textEditor_);
		}

		private void OnScrollChanged(ITextEditor textEditor_, bool horizontal_) {
			this.AfterOutliningStateChanged(textEditor_);
		}

		/// <summary>
		/// Only a change in vertical scroll position triggers notifications. For example, with
		/// scrollTop 0 and a new value of 40, every editor gets before- and after-collapse
		/// notifications and 40 is stored; a second call at 40 does nothing.
		/// </summary>
		private void AfterOutliningStateChanged(ITextEditor textEditor) {
			try {
				int vscroll_x, vscroll_y, hscroll_x, hscroll_y;
				textEditor.GetScrollInfo(true, out hscroll_y, out vscroll_y, out hscroll_x, out vscroll_x);
				if(this.scrollTop != vscroll_y) {
					if(this.outlinerAdapter != null)
						this.outlinerAdapter.ClearFlag();

					NotifyBeforeCollapseChanged();

					NotifyAfterCollapseChanged();

					this.scrollTop = vscroll_y;

					// The timer is restarted only if it is already running, so scrolling delays a
					// pending scan but never starts a new one.
					if(!IsIdle())
						StartScroll();
				}
			}
			catch(Exception ex) {
				Tracer.WriteError(ex);
				throw;
			}
		}

		private void NotifyBeforeCollapseChanged() {
			try {
				foreach(VsEditorAdapter vsEditor in vsEditorList)
					vsEditor.RaiseBeforeCollapseChanged();
			}
			catch(Exception ex) {
				Tracer.WriteError(ex);
				throw;
			}
		}

		private void NotifyAfterCollapseChanged() {
			try {
				foreach(VsEditorAdapter vsEditor in vsEditorList)
					vsEditor.RaiseAfterCollapseChanged();
			}
			catch(Exception ex) {
				Tracer.WriteError(ex);
				throw;
			}
		}

		private void NotifyRegionScanCompleted() {
			try {
				foreach(VsEditorAdapter vsEditor in vsEditorList)
					vsEditor.RaiseRegionScanCompleted();
			}
			catch(Exception ex) {
				Tracer.WriteError(ex);
				throw;
			}
		}
	}

}
