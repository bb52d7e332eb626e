/*
 * Keeps a list of document windows in step with the pages of a tab control and tracks the active
 * window. CreateWindow adds a window and its page. RemoveWindow removes them and moves the
 * selection to a neighbouring tab. Every change of tab selection runs SetActive, which raises
 * ActiveWindowChanged, WindowActivated and WindowActiveViewChanged when the active window really
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Devart.Shell.Studio
{
	/// <summary>
	/// The document tabs of the main window. Selecting a tab makes its window and document
	/// active.
	/// </summary>
	public sealed class WindowService : IWindowService
	{
		private readonly Form owner;
		private readonly TabControl tabs;
		/// <summary>
		/// Windows in creation order; each one owns exactly one tab page.
		/// </summary>
		private readonly List<DocumentWindow> windows = new List<DocumentWindow>();
		private IWindow activeWindow;

		public WindowService(Form owner, TabControl tabs)
		{
			this.owner = owner;
			this.tabs = tabs;
			this.tabs.SelectedIndexChanged += this.OnSelectedTabChanged;
		}

		public event WindowEventHandler WindowActivated;

		public event WindowActiveViewChangedEventHandler WindowActiveViewChanged;

		internal event WindowEventHandler ActiveWindowChanged;

		public IWin32Window DialogOwner
		{
			get { return this.owner; }
		}

		public IWindow ActiveWindow
		{
			get { return this.activeWindow; }
			set
			{
				DocumentWindow window = value as DocumentWindow;
				// Selecting the tab already runs SetActive through SelectedIndexChanged, so the
				// explicit call below then returns early. A window that is not in the list still
				// becomes active, but no tab changes.
				if (window != null && this.windows.Contains(window))
					this.tabs.SelectedTab = window.Page;
				this.SetActive(value);
			}
		}

		public IDocumentWindow ActiveDocumentWindow
		{
			get { return this.activeWindow as IDocumentWindow; }
		}

		public int OpenedTabsCount
		{
			get { return this.windows.Count; }
		}

		internal DocumentWindow CreateWindow(IDocument document)
		{
			IDocumentView view = null;
			// The new window shows the document's first view, or no view when the document is not
			// a Document or has none.
			if (document is Document && ((Document)document).Views.Count > 0)
				view = ((Document)document).Views[0];
			DocumentWindow window = new DocumentWindow(this, document, view);
			this.windows.Add(window);
			this.tabs.TabPages.Add(window.Page);
			return window;
		}

		/// <summary>
		/// Removes the tab and disposes it with the view it shows. The focus and the selection leave
		/// the tab first: Mono's tab control, refocused or painted while its selected page goes,
		/// reads a page it no longer has.
		/// </summary>
		internal void RemoveWindow(DocumentWindow window)
		{
			this.windows.Remove(window);
			if (window.Page.ContainsFocus)
				this.owner.ActiveControl = this.tabs;
			int index = this.tabs.TabPages.IndexOf(window.Page);
			if (index == this.tabs.SelectedIndex)
				this.tabs.SelectedIndex = index > 0 ? index - 1 : this.tabs.TabCount > 1 ? 1 : -1;
			this.tabs.TabPages.Remove(window.Page);
			window.Page.Dispose();
			// Covers the case where the selection change did not already move the active window
			// off the removed one.
			if (this.activeWindow == window)
				this.SetActive(this.FindWindow(this.tabs.SelectedTab));
		}

		private void OnSelectedTabChanged(object sender, EventArgs e)
		{
			this.SetActive(this.FindWindow(this.tabs.SelectedTab));
		}

		private DocumentWindow FindWindow(TabPage page)
		{
			return page == null ? null : this.windows.Find(w => w.Page == page);
		}

		private void SetActive(IWindow window)
		{
			// Returning early keeps the events from firing twice for the same window.
			if (this.activeWindow == window)
				return;
			IDocumentWindow previous = this.activeWindow as IDocumentWindow;
			this.activeWindow = window;
			WindowEventHandler changed = this.ActiveWindowChanged;
			if (changed != null)
				changed(window);
			WindowEventHandler activated = this.WindowActivated;
			// ActiveWindowChanged also reports null, but WindowActivated and the view change are
			// raised only for a real window.
			if (activated != null && window != null)
				activated(window);
			IDocumentWindow current = window as IDocumentWindow;
			WindowActiveViewChangedEventHandler viewChanged = this.WindowActiveViewChanged;
			if (viewChanged != null && current != null)
				viewChanged(current, previous != null ? previous.ActiveView : null, current.ActiveView);
		}
	}
}
