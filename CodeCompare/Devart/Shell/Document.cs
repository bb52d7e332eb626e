/*
 * Load and any Save that is not a copy record the file name, clear IsNew and reset the modified
 * flag through SetModified, so overrides that call the base keep these in step. Renaming tells the
 * attached window that the document's state changed. Dispose runs its work once, disposing each
 * view control that implements IDisposable and then emptying the views.
 */
using System;
using System.Collections;

namespace Devart.Shell
{
	/// <summary>
	/// Base of the shell's documents: name, file, views, modified state and the window that shows
	/// it. Loading and saving are left to subclasses.
	/// </summary>
	public abstract class Document : IDocument, IDisposable
	{
		protected readonly DocumentViewCollection views = new DocumentViewCollection();
		protected string name;
		/// <summary>
		/// Starts true; Load and a non-copy Save clear it.
		/// </summary>
		protected bool isNew = true;
		private string fileName;
		private bool modified;
		/// <summary>
		/// Guards Dispose so its body runs only once.
		/// </summary>
		private bool disposed;

		protected Document(IHierarchy hierarchy, INode parent, string name)
		{
			this.Hierarchy = hierarchy;
			this.Node = parent;
			this.name = name;
		}

		public IHierarchy Hierarchy { get; private set; }

		public INode Node { get; private set; }

		public DocumentViewCollection Views
		{
			get { return this.views; }
		}

		public string Name
		{
			get { return this.name; }
			set
			{
				this.name = value;
				// The window's caption follows the name.
				if (this.Window != null)
					this.Window.OnDocumentStateChanged();
			}
		}

		public virtual string FileName
		{
			get { return this.fileName; }
			set { this.fileName = value; }
		}

		public virtual string Moniker
		{
			get { return this.FileName; }
		}

		public virtual string InitialView
		{
			// The name of the first view added, or ViewKind.Primary while there are no views.
			get { return this.views.Count > 0 ? this.views[0].Name : ViewKind.Primary; }
		}

		public Guid EditorFactoryId { get; set; }

		public bool IsNew
		{
			get { return this.isNew; }
			set { this.isNew = value; }
		}

		public virtual bool ReadOnly { get; set; }

		public virtual bool Modified
		{
			get { return this.modified; }
		}

		public virtual object UndoManager
		{
			get { return null; }
		}

		public virtual int ImageId
		{
			get { return -1; }
		}

		public IDocumentWindow Window { get; set; }

		/// <summary>Whether the loaded text may be shown; every text may here.</summary>
		public virtual bool CanOpenText(string text)
		{
			return true;
		}

		public virtual void SetModified(bool modified)
		{
			this.modified = modified;
		}

		public virtual void Load(string fileName)
		{
			this.FileName = fileName;
			this.IsNew = false;
			// Goes through the virtual SetModified so an override sees the reset.
			this.SetModified(false);
		}

		public virtual void Save()
		{
			// Saves under the current file name with format index 0 as a real save, so the file
			// name and flags are updated as below.
			this.Save(this.FileName, 0, false);
		}

		public virtual void Save(string fileName, int formatIndex, bool saveCopy)
		{
			// A copy leaves FileName, IsNew and the modified flag as they were.
			if (!saveCopy)
			{
				this.FileName = fileName;
				this.IsNew = false;
				this.SetModified(false);
			}
		}

		/// <summary>Fills the save dialog filters; the last two are the text and all-files filters.</summary>
		public virtual void GetFormatList(IList formatList, ref int currentFormatIndex)
		{
			formatList.Add("Text files (*.txt)|*.txt");
			formatList.Add("All files (*.*)|*.*");
			// Selects the last entry; from an empty list the two filters are added and the index
			// becomes 1, the all-files filter.
			currentFormatIndex = formatList.Count - 1;
		}

		public virtual string MapLogicalView(string viewName)
		{
			return viewName;
		}

		public virtual void OpenView(IDocumentView view)
		{
		}

		public virtual void OnClose()
		{
		}

		public void Dispose()
		{
			if (this.disposed)
				return;
			this.disposed = true;
			// The flag is set before the work, so a nested Dispose call returns at once.
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				foreach (IDocumentView view in this.views)
				{
					IDisposable control = view.Control as IDisposable;
					if (control != null)
						control.Dispose();
				}
				// Cleared after the controls are disposed, so no view refers to a disposed
				// control.
				this.views.Clear();
			}
		}
	}
}
