namespace Devart.CodeEditor
{
	#region Using directives
	
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Runtime;
	using System.Text;

	using Devart.Common;
	using Devart.Shell;
	using Devart.Shell.Utils;
	using Devart.Shell.Compare;
	using Devart.CodeCompare;

	#endregion

	/// <summary>
	/// Represents the document which contains code text.
	/// </summary>
	public class CodeEditorDocument : Document, IDependedDocument, ILoadingNotifier, IPersistFileFormat, IStatusBarUser, ISupportEncoding
	{
		#region Fields

		private CodeEditor codeEditor;
		private string text;
		private Encoding encoding;
		private string currentEOL;
		private bool loadingText;
		private IDocument parentDocument;
		private bool disposed;
		private EventHandler closed;
		private EventHandler loading;
		#endregion

		/// <summary>
		/// Initialize a new instance of the <see cref="CodeEditorDocument"/> class with specified file and default encoding.
		/// </summary>
		/// <param name="fileName">Full name of the file.</param>
		/// <param name="encoding">Encoding system.</param>
		/// <param name="hierarchy">Hierarchy for new document.</param>
		/// <param name="item">Specifies the node in the SolutionExplorer for new document.</param>
		public CodeEditorDocument(string fileName, Encoding encoding, IHierarchy hierarchy, INode item,
			string primaryView)
			: base(hierarchy, item, primaryView)
		{
			// The encoding and line ending start as the caller's encoding and the editor's
			// default; Load replaces both with what it detects in the file.
			this.SetEncodingAndEOL(encoding, SyntaxEdit.DefaultEOL);
			FileName = fileName;
			Name = Path.GetFileName(fileName);
			// The view must be registered under primaryView before CreateView, because it is
			// looked up by that name.
			views.Add(new DocumentView(primaryView, GlossaryRes.Code, UIService.GetBitmap(ImageUI.CppFile), string.Empty, -1));
			CreateView(views[primaryView]);
			// Both handlers are removed again in Dispose; a document that is never disposed stays
			// reachable from these services.
			ServiceManager.Windows.WindowActivated += Windows_WindowActivated;
			ServiceManager.Documents.DocumentSaving += Documents_DocumentSaving;
		}

		/// <summary>
		/// Raised before the document is closed.
		/// </summary>
		public event EventHandler Closed
		{
			add { this.closed = (EventHandler)Delegate.Combine(this.closed, value); }
			remove { this.closed = (EventHandler)Delegate.Remove(this.closed, value); }
		}

		/// <summary>
		/// Gets a value indicating whether the editor content is modified.
		/// </summary>
		public override bool Modified
		{
			get
			{
				bool modified = base.Modified;
				// The editor's own flag is consulted only when the base flag is clear, so either
				// source being set reports the document as modified.
				if (!modified && this.codeEditor != null)
					modified = this.codeEditor.Modified;
				return modified;
			}
		}

		/// <summary>
		/// Gets or sets the file name associated with the document.
		/// </summary>
		public override string FileName
		{
			get { return base.FileName; }
			set { base.FileName = value; }
		}

		/// <summary>
		/// Gets a unique string identifier for the document.
		/// </summary>
		/// <remarks>
		/// This may be the absolute file path or another string that uniquely identifies the document.
		/// </remarks>
		public override string Moniker
		{
			get
			{
				return base.Moniker;
			}
		}

		/// <summary>
		/// Gets the Undo Manager for the document.
		/// </summary>
		public override object UndoManager
		{
			get
			{
				if (this.codeEditor != null)
					return this.codeEditor.UndoManager;
				return base.UndoManager;
			}
		}

		/// <summary>
		/// Gets current EOL of document.
		/// </summary>
		public string CurrentEOL
		{
			get { return this.currentEOL; }
			set
			{
				if (this.currentEOL != value)
					this.SetEncodingAndEOL(Encoding, value);
			}
		}

		/// <summary>
		/// Gets the text of the editor, or the stored text when there is no editor.
		/// </summary>
		private string GetText()
		{
			// Before a view exists the text lives in the text field; once the editor is created it
			// holds the only current copy.
			if (codeEditor != null)
				return codeEditor.Text;
			return text;
		}
		/// <summary>
		/// Maps a view given by name into the internal view.
		/// </summary>
		/// <param name="viewName">Logical name of the view.</param>
		/// <returns>Name of the internal view or <see langword="empty"/> if the view is not supported.</returns>
		public override string MapLogicalView(string viewName)
		{
			if (viewName == null || viewName.Length == 0)
				return string.Empty;
			else if (viewName.Equals(ViewKind.Primary, StringComparison.OrdinalIgnoreCase))
				return ViewKind.Primary;

			return string.Empty;
		}

		/// <summary>
		/// Loads contents from the specified file into the editor.
		/// </summary>
		/// <param name="fileName">Name of the file to load.</param>
		public override void Load(string fileName)
		{
			FileName = fileName;
			name = Path.GetFileName(fileName);

			try
			{
				// The memory check reserves four times the file length, e.g. a 10 MB file reserves
				// 40 MB; an empty file still asks for 1 MB, since MemoryFailPoint measures in
				// megabytes and rejects zero.
				int estimatedSize = FileUtils.GetFileLength(fileName);
				if (estimatedSize > 0)
					estimatedSize *= 4;
				else
					estimatedSize = 1;
				string fileContects;
				// When the reservation fails, MemoryFailPoint throws InsufficientMemoryException
				// before anything is read; both memory exceptions become the same "file too large"
				// message.
				// Mono does not implement MemoryFailPoint; there the check is skipped.
				using (MemoryFailPoint mfp = Type.GetType("Mono.Runtime") == null ? new MemoryFailPoint(estimatedSize) : null)
				{
					Encoding textEncoding;
					// FileShare.ReadWrite lets the file open while another process still has it
					// open for writing.
					using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
						fileContects = EncodingHelper.ReadText(stream, out textEncoding);

					// The line ending is detected from the raw file text before it reaches the
					// editor, so Save can write the same ending back.
					this.SetEncodingAndEOL(textEncoding, EncodingHelper.GetNewLine(fileContects, true));

					if (!CanOpenText(fileContects))
						throw new OperationAbortedException();

					// While loadingText is set, TextChanged does not mark the document or its
					// parent window as changed; the finally clause clears it even when a Loading
					// handler or the editor throws.
					this.loadingText = true;
					try
					{
						if (loading != null)
							loading(this, EventArgs.Empty);
						this.ApplyApplySqlText(fileContects);
					}
					finally
					{
						this.loadingText = false;
					}

					isNew = false;
					// ReadOnly follows the file attribute; a file that has gone missing by now
					// counts as writable.
					ReadOnly = System.IO.File.Exists(fileName) && (System.IO.File.GetAttributes(fileName) & FileAttributes.ReadOnly) != 0;
					// Loading replaces the editor text, so the modified flag is cleared last,
					// after all other state is set.
					SetModified(false);
				}
			}
			catch (InsufficientMemoryException ex)
			{
				throw new MessageException(string.Format(System.Globalization.CultureInfo.InvariantCulture, ErrorsRes.FileSizeTooLarge, fileName));
			}
			catch (OutOfMemoryException ex)
			{
				throw new MessageException(string.Format(System.Globalization.CultureInfo.InvariantCulture, ErrorsRes.FileSizeTooLarge, fileName));
			}
		}
		/// <summary>
		/// Saves document contents into the specified file.
		/// </summary>
		/// <param name="fileName">Name of the file to save.</param>
		/// <param name="formatIndex">
		/// Current format supported by the factory. The format index is specified 
		/// in <see cref="DocumentFactory.GetFormatList"/> method.
		/// </param>
		/// <param name="saveCopy">Indicates whether a copy of the document will be saved.</param>
		public override void Save(string fileName, int formatIndex, bool saveCopy)
		{
			if (string.IsNullOrEmpty(fileName))
				fileName = FileName ?? string.Empty;
			string text = GetText();
			// The encoding is checked against the text before the writer is created, so the file
			// is written with the encoding that is kept for later saves.
			this.Encoding = EncodingHelper.ValidateEncoding(text, this.Encoding);
			StreamWriter writer = new StreamWriter(fileName, false, Encoding);
			try
			{
				// The editor holds text with its default line ending; it is converted back to the
				// ending detected on load, e.g. "\n" back to "\r\n".
				if (this.CurrentEOL != SyntaxEdit.DefaultEOL)
					text = text.Replace(SyntaxEdit.DefaultEOL, this.CurrentEOL);

				writer.Write(text);
				writer.Flush();
			}
			finally
			{
				writer.Close();
			}
			// A copy save (saveCopy) leaves the document's name, newness and modified flag alone.
			if (saveCopy)
				return;
			isNew = false;
			// A save under a new name renames the document.
			if (fileName != FileName)
			{
				FileName = fileName;
				name = Path.GetFileName(fileName);
				// SetModified(false) below notifies the window only through the parent, so a
				// rename of an unmodified document refreshes its own window here.
				if (!Modified && Window != null)
					Window.OnDocumentStateChanged();
			}

			SetModified(false);
		}
		public override void OpenView(IDocumentView view)
		{
			if (view.Control == null)
				CreateView(view);

			base.OpenView(view);
		}
		/// <summary>
		/// Called when the document has been closed.
		/// </summary>
		public override void OnClose()
		{
			base.OnClose();
			if (ServiceManager.IsServiceLoaded(typeof(IErrorListService)))
				ServiceManager.ErrorList.RemoveErrors(this.Moniker);
			if (this.closed != null)
				this.closed(this, EventArgs.Empty);
		}
		/// <summary>
		/// Sets modified flag for the document explicitly.
		/// </summary>
		/// <param name="modified">Modified flag.</param>
		public override void SetModified(bool modified)
		{
			if (this.codeEditor != null)
				this.codeEditor.Modified = modified;

			base.SetModified(modified);
			// Only the parent window is refreshed here, when the parent has one.
			if (this.Window != null && this.ParentDocument != null && this.ParentDocument.Window != null)
				this.ParentDocument.Window.OnDocumentStateChanged();
		}
		/// <summary>
		/// Sets the format list applied to <b>Save As</b> dialog box.
		/// </summary>
		/// <param name="formatList">List of formats.</param>
		/// <param name="currentFormatIndex">Current format index.</param>
		public override void GetFormatList(System.Collections.IList formatList, ref int currentFormatIndex)
		{
			formatList.Clear();
			List<string> formats = new List<string>(BrowseControl.FileExtensions);
			// Each insert goes before the last two entries of the growing list, so the three
			// encoding filters end up, in this order, just ahead of the final two extension
			// filters.
			formats.Insert(formats.Count - 2, GlossaryRes.UnicodeFilesFilter);
			formats.Insert(formats.Count - 2, GlossaryRes.UnicodeAnsiFilesFilter);
			formats.Insert(formats.Count - 2, GlossaryRes.AnsiFilesFilter);
			foreach (string filter in formats)
				formatList.Add(filter);

			//find filter by extension
			string extension = string.Empty;
			// For a name like "a.CS" the extension becomes "*.CS" while filter patterns are
			// lower-cased, so only a lower-case extension can match.
			int ind = FileName.LastIndexOf('.');
			if (ind != -1)
				extension = "*" + FileName.Substring(ind);
			if (extension.Length > 0)
			{
				for (int i = 0; i < formats.Count; i++)
				{
					string filter = formats[i];
					// Filters take the form "description|patterns", and the patterns after the
					// last '|' are separated by ';'.
					int startInd = filter.LastIndexOf('|');
					if (Array.IndexOf<string>(filter.Substring(startInd + 1, filter.Length - startInd - 1).ToLower().Split(';'), extension) >= 0)
					{
						currentFormatIndex = i;
						break;
					}
				}
			}
			// When no filter matched and the caller passed -1, the last filter in the list is
			// chosen.
			if (currentFormatIndex == -1)
				currentFormatIndex = formatList.Count - 1;
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposed)
				return;
			this.disposed = true;
			if (disposing)
			{
				ServiceManager.Windows.WindowActivated -= this.Windows_WindowActivated;
				ServiceManager.Documents.DocumentSaving -= this.Documents_DocumentSaving;
				if (this.codeEditor != null)
				{
					this.codeEditor.TextChanged -= this.CodeEditor_TextChanged;
					this.codeEditor.CaretPositionChanged -= this.CodeEditor_CaretPositionChanged;

					// The field is cleared before the editor is disposed, so callbacks during
					// disposal see no editor.
					CodeEditor oldCodeEditor = this.codeEditor;
					this.codeEditor = null;
					oldCodeEditor.Dispose();
				}
				this.parentDocument = null;
			}
			base.Dispose(disposing);
		}

		#region Support Encoding
		/// <summary>
		/// Gets encoding system associated with the document.
		/// </summary>
		public virtual Encoding Encoding
		{
			// With no encoding set, the system default ANSI encoding is reported and used for
			// saving.
			get { return this.encoding ?? Encoding.Default; }
			set
			{
				if (this.encoding != value)
					this.SetEncodingAndEOL(value, this.CurrentEOL);
			}
		}
		#endregion

		private void SetEncodingAndEOL(Encoding encoding, string EOL)
		{
			this.encoding = encoding;
			this.currentEOL = EOL;
		}
		/// <summary>
		/// Initializes a new code editor instance.
		/// </summary>
		private void CreateView(IDocumentView view)
		{
			if (view.Control == null)
			{
				ISyntaxEditor textEditor = (ISyntaxEditor)ServiceManager.TextEditors.CreateEditor(TextEditorType.Code);
				((CustomSyntaxEdit)textEditor.DragDropTarget).TabPressed += this.SyntaxEdit_TabPressed;
				this.codeEditor = new CodeEditor(textEditor);
				// The editor is fully wired and attached to the document before the text is set,
				// with loadingText suppressing change marking for that initial assignment.
				this.codeEditor.SetProperty("MaintainSelectionProperties", false);
				this.codeEditor.TextChanged += this.CodeEditor_TextChanged;
				this.codeEditor.CaretPositionChanged += this.CodeEditor_CaretPositionChanged;
				((Devart.Shell.Utils.DocumentView)view).Control = this.codeEditor;
				this.codeEditor.Document = this;
				this.loadingText = true;
				this.codeEditor.Text = this.text;
				this.loadingText = false;
			}
			view.Visible = true;
		}
		private void SyntaxEdit_TabPressed(object sender, HandledParamEventArgs<bool> e)
		{
			// Tab moves focus to the parent view only when the option is on and the parent handles
			// it; otherwise the editor inserts the tab.
			if (!GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>().CycleInputFocusByTab)
				return;
			ITabProcessing tabProcessing = ParentDocument as ITabProcessing;
			if (tabProcessing != null && tabProcessing.ProcessTab(e.Param))
				e.Handled = true;
		}
		/// <summary>
		/// Sets dirty flag for the document and for its window.
		/// </summary>
		private void OnDocumentModified()
		{
			if (this.Window != null)
			{
				this.Window.OnDocumentStateChanged();
				if (this.ParentDocument != null && this.ParentDocument.Window != null)
					this.ParentDocument.Window.OnDocumentStateChanged();
			}
		}
		private void CodeEditor_TextChanged(ITextEditor sender, TextChangedEventArgs e)
		{
			if (!this.loadingText)
				this.OnDocumentModified();
		}
		#region Updating Sql Text

		private void ApplyApplySqlText(string newText)
		{
			if (codeEditor != null)
				codeEditor.Text = newText;
			else
				text = newText;
		}
		#endregion

		#region IDependedDocument Members
		/// <summary>
		/// Gets or sets a depend from another document.
		/// </summary>
		public IDocument ParentDocument
		{
			get { return this.parentDocument; }
			set { this.parentDocument = value; }
		}
		#endregion

		#region IStatusBarUser Members
		/// <summary>
		/// Gets or sets a flag indicating whether the document displays information on the status bar.
		/// </summary>
		/// <value>True if the document uses the host's status bar; otherwise, false.</value>
		public bool UseStatusBar
		{
			// Unlike SetInfo, this throws when no editor exists yet.
			get { return this.codeEditor.UseStatusBar; }
			set { this.codeEditor.UseStatusBar = value; }
		}
		/// <summary>
		/// Sets the new information to the status bar.
		/// </summary>
		public void SetInfo()
		{
			if (this.codeEditor != null)
				this.codeEditor.SetInfo();
		}
		#endregion

		#region ILoadingNotifier Members
		/// <summary>
		/// Occurs when document's contents is starting to load.
		/// </summary>
		public event EventHandler Loading
		{
			add { this.loading = (EventHandler)Delegate.Combine(this.loading, value); }
			remove { this.loading = (EventHandler)Delegate.Remove(this.loading, value); }
		}
		#endregion

		private void CodeEditor_CaretPositionChanged(object sender, EventArgs e)
		{
			this.SetInfo();
		}

		private void Windows_WindowActivated(IWindow window)
		{
			// Activating this embedded editor's window passes activation on to the parent
			// comparison window.
			if (this.ParentDocument != null && window == Window && this.ParentDocument.Window != null)
				ServiceManager.Windows.ActiveWindow = this.ParentDocument.Window;
		}

		private void Documents_DocumentSaving(Devart.Shell.IDocument doc, ref SaveOptions options, ref string moniker, ref bool cancel)
		{
			// A new document has no file yet, so the moniker is cleared for its own save.
			if (doc == this && this.IsNew)
				moniker = null;
		}
	}
}
