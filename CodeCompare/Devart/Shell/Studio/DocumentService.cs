/*
 * Keeps the open documents and follows which one is active. OpenDocument asks the factory
 * registered under a guid for a document, lists it, gives it a tab window through the window
 * service and activates that window. The window service's ActiveWindowChanged event then comes
 * back through SetActive, which switches the UI contexts of the old and new documents' views and
 * raises DocumentActivated. CloseDocument runs in a fixed order: the DocumentClosing veto, the
 * save prompt, the document's own close, removal of its list entry and window, clearing the active
 * document, disposal, and finally DocumentClosed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Devart.Shell.Studio
{
	/// <summary>
	/// Opens documents through the registered factories, shows each in a tab and raises the
	/// activation, saving and closing events.
	/// </summary>
	public sealed class DocumentService : IDocumentService
	{
		/// <summary>
		/// Creates and removes the tab windows; its ActiveWindowChanged event is what moves
		/// activeDocument when the user switches tabs.
		/// </summary>
		private readonly WindowService windows;
		/// <summary>
		/// Factories keyed by factory guid; registering again under the same guid replaces the
		/// earlier factory.
		/// </summary>
		private readonly Dictionary<Guid, IDocumentFactory> factories = new Dictionary<Guid, IDocumentFactory>();
		private readonly List<IDocument> documents = new List<IDocument>();
		/// <summary>
		/// Written only through SetActive, so the context switch and DocumentActivated always go
		/// with a change; null while no document window is active.
		/// </summary>
		private IDocument activeDocument;

		public DocumentService(WindowService windows)
		{
			this.windows = windows;
			// Subscribing here means any activation, whether a tab click or
			// DocumentWindow.Activate, updates ActiveDocument.
			this.windows.ActiveWindowChanged += this.OnActiveWindowChanged;
		}

		public event DocumentEventHandler DocumentActivated;

		public event DocumentEventHandler DocumentClosed;

		public event DocumentClosingEventHandler DocumentClosing;

		public event DocumentSavingEventHandler DocumentSaving;

		public IDocument ActiveDocument
		{
			get { return this.activeDocument; }
			// Setting this only records the document, switches contexts and raises the event; it
			// does not bring the document's window forward.
			set { this.SetActive(value); }
		}

		public int Count
		{
			get { return this.documents.Count; }
		}

		public IList<IDocument> Documents
		{
			// A read-only wrapper over the live list: callers cannot add or remove, but they see
			// later opens and closes.
			get { return this.documents.AsReadOnly(); }
		}

		public IEnumerator<IDocument> GetEnumerator()
		{
			return this.documents.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		public void RegisterDocumentFactory(Guid guid, IDocumentFactory factory)
		{
			this.factories[guid] = factory;
		}

		/// <summary>A moniker is a file document when it is a rooted path.</summary>
		public bool IsFileDocument(string moniker)
		{
			// Invalid characters are ruled out first so that IsPathRooted is never handed a path
			// it would reject. For example, "C:\a.txt" gives true, while "a.txt" and the empty
			// string give false.
			return !string.IsNullOrEmpty(moniker) && moniker.IndexOfAny(Path.GetInvalidPathChars()) < 0 && Path.IsPathRooted(moniker);
		}

		public IDocument OpenDocument(string moniker, Guid factoryGuid, bool createNew)
		{
			IDocumentFactory factory;
			// An unknown guid throws; a null result is kept for a factory that declines to make a
			// document.
			if (!this.factories.TryGetValue(factoryGuid, out factory))
				throw new ArgumentException("No document factory is registered under " + factoryGuid, "factoryGuid");
			string view = null;
			IDocument document = factory.CreateDocument(moniker, ref view, createNew, Encoding.Default, null, null);
			// A declined document is not listed and gets no window.
			if (document == null)
				return null;
			Document shellDocument = document as Document;
			if (shellDocument != null)
				shellDocument.EditorFactoryId = factoryGuid;
			// The document is listed and its Window set before Activate, so activation handlers
			// already find it in Documents with its window in place.
			this.documents.Add(document);
			DocumentWindow window = this.windows.CreateWindow(document);
			document.Window = window;
			window.Activate();
			return document;
		}

		public bool Save(IDocument document)
		{
			SaveOptions options = SaveOptions.Save;
			string moniker = document.Moniker;
			bool cancel = false;
			// Saving handlers may change the target moniker, which makes this a Save As, or
			// cancel; the moniker they leave is the one written.
			DocumentSavingEventHandler saving = this.DocumentSaving;
			if (saving != null)
				saving(document, ref options, ref moniker, ref cancel);
			if (cancel)
				return false;
			Document shellDocument = document as Document;
			// Documents that are not Document are written nothing, yet the method still returns
			// true for them.
			if (shellDocument != null)
				shellDocument.Save(moniker, 0, false);
			return true;
		}

		public bool CloseDocument(IDocument document, SaveOptions options)
		{
			// Null, a document never opened here and a second close of the same document all
			// return false with no events.
			if (document == null || !this.documents.Contains(document))
				return false;
			bool cancel = false;
			DocumentClosingEventHandler closing = this.DocumentClosing;
			// Closing handlers may veto before the user is asked anything.
			if (closing != null)
				closing(document, ref cancel);
			if (cancel)
				return false;
			Document shellDocument = document as Document;
			// A modified document asks first: Yes saves, No drops the changes, Cancel keeps it open.
			if (options == SaveOptions.Prompt && document.Modified)
			{
				// The answers are button indexes: 0 Yes, 1 No, 2 Cancel. The box returns its
				// cancel index, 2, when it is closed without a button, so that counts as Cancel; 1
				// falls through and closes without saving.
				int answer = ServiceManager.Messages.ShowCustomMessage(ServiceManager.Windows.DialogOwner, "Save changes to " + document.Name + "?", null, new string[] { GlossaryRes.YesButton, GlossaryRes.NoButton, GlossaryRes.CancelButton }, 0, 2, System.Windows.Forms.MessageBoxIcon.Question);
				if (answer == 2)
					return false;
				if (answer == 0 && shellDocument != null)
					shellDocument.Save();
			}
			if (shellDocument != null)
				shellDocument.OnClose();
			this.documents.Remove(document);
			DocumentWindow window = document.Window as DocumentWindow;
			if (window != null)
				this.windows.RemoveWindow(window);
			if (this.activeDocument == document)
				this.SetActive(null);
			IDisposable disposable = document as IDisposable;
			if (disposable != null)
				disposable.Dispose();
			DocumentEventHandler closed = this.DocumentClosed;
			if (closed != null)
				closed(document);
			return true;
		}

		private void OnActiveWindowChanged(IWindow window)
		{
			IDocumentWindow documentWindow = window as IDocumentWindow;
			// Tool windows and other non-document windows leave no active document.
			this.SetActive(documentWindow != null ? documentWindow.Document : null);
		}

		private void SetActive(IDocument document)
		{
			// Re-activating the same document raises nothing, so handlers see one
			// DocumentActivated per real change.
			if (this.activeDocument == document)
				return;
			// The views' type names are UI contexts: the active document's are on, so the bars of
			// its kind of document show.
			SetViewContextsActive(this.activeDocument, false);
			this.activeDocument = document;
			// Switching the old contexts off before the new ones on keeps a type name shared by
			// both documents on at the end.
			SetViewContextsActive(document, true);
			DocumentEventHandler activated = this.DocumentActivated;
			if (activated != null)
				activated(document);
		}

		private static void SetViewContextsActive(IDocument document, bool isActive)
		{
			Document shellDocument = document as Document;
			IUIContextsService contexts = ServiceManager.UIContexts;
			// Nothing changes without a UI contexts service or for documents that are not
			// Document.
			if (shellDocument == null || contexts == null)
				return;
			foreach (IDocumentView view in shellDocument.Views)
			{
				Devart.Shell.Utils.DocumentView documentView = view as Devart.Shell.Utils.DocumentView;
				if (documentView != null && !string.IsNullOrEmpty(documentView.TypeName))
					contexts.SetUIContextActive(documentView.TypeName, isActive);
			}
		}
	}
}
