/*
 * A tab holding the active view of one document. Its caption follows the document's name and
 * modified state, and closing goes through the document service so the save prompt applies.
 */
using System.Windows.Forms;

namespace Devart.Shell.Studio
{
	/// <summary>A document tab: the tab page holding the control of the document's active view.</summary>
	public sealed class DocumentWindow : IDocumentWindow
	{
		private readonly WindowService windows;

		internal DocumentWindow(WindowService windows, IDocument document, IDocumentView view)
		{
			this.windows = windows;
			this.Document = document;
			this.ActiveView = view;
			// A document without a name gets an empty tab title.
			this.Page = new TabPage(document.Name ?? string.Empty);
			if (view != null && view.Control != null)
			{
				view.Control.Dock = DockStyle.Fill;
				this.Page.Controls.Add(view.Control);
			}
		}

		public IDocument Document { get; private set; }

		public IDocumentView ActiveView { get; private set; }

		public TabPage Page { get; private set; }

		public string Caption
		{
			get { return this.Page.Text; }
			set { this.Page.Text = value; }
		}

		public void OnDocumentStateChanged()
		{
			// The caption is the name with "*" appended while modified, for example "a.txt*".
			this.Caption = (this.Document.Name ?? string.Empty) + (this.Document.Modified ? "*" : string.Empty);
		}

		public void Activate()
		{
			// Activation goes through the window service, which is the service DocumentService
			// listens to.
			this.windows.ActiveWindow = this;
		}

		public void Close()
		{
			// Prompt means a modified document asks to be saved, and the close can still be
			// cancelled.
			ServiceManager.Documents.CloseDocument(this.Document, SaveOptions.Prompt);
		}
	}
}
