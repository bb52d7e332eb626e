namespace Devart.CodeEditor
{
	using System;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;
	using System.IO;
	using System.Text;

	using Devart.Shell;
	using Devart.Shell.Utils;

	/// <summary>
	/// Manufactures the code documents.
	/// </summary>
	[Guid("39910D52-B84C-47a1-BAC0-A7147A536A4F")]
	public sealed class CodeEditorDocumentFactory : IDocumentFactory
	{
		/// <summary>
		/// Constructs an instance of CodeEditorDocumentFactory.
		/// </summary>
		public CodeEditorDocumentFactory()
		{
		}

		/// <summary>
		/// Creates an instance of the document.
		/// </summary>
		/// <returns>New instance of <see cref="IDocument"/> interface of the document if the operation was successful; otherwise <see langword="null"/>.</returns>
		public IDocument CreateDocument(string moniker, ref string view, bool createNew, Encoding encoding,
			IHierarchy hierarchy, INode item)
		{
			return this.CreateDocument(moniker, ref view, createNew, encoding, hierarchy, item, false);
		}
		/// <summary>
		/// Creates an instance of the document.
		/// </summary>
		/// <returns>New instance of <see cref="IDocument"/> interface of the document if the operation was successful; otherwise <see langword="null"/>.</returns>
		public IDocument CreateDocument(string moniker, ref string view, bool createNew, Encoding encoding,
			IHierarchy hierarchy, INode item, bool isModal)
		{
			// 1. we wish to create new document; or 2. moniker identifies a valid file path
			if (!createNew && !File.Exists(moniker))
				return null;

			IDocument doc = null;

			// A null or empty view name falls back to the primary view, and the resolved name is
			// passed back through the ref parameter.
			if (view == null || view.Length == 0)
				view = ViewKind.Primary;
			doc = new CodeEditorDocument(moniker, encoding, hierarchy, item, view);
			if (!createNew && doc is IPersistFileFormat)
			{
				try
				{
					doc.Load(moniker);
				}
				catch
				{
					// A document whose load fails is disposed so its service event handlers are
					// removed, then the original exception is rethrown.
					IDisposable disposable = doc as IDisposable;
					if (disposable != null)
						disposable.Dispose();
					throw;
				}
			}
			return doc;
		}

		/// <summary>
		/// Checks whether the specified view type is supported by this factory.
		/// </summary>
		/// <param name="moniker">Unique string identifier for the document.</param>
		/// <param name="view">Name of the desired view.</param>
		/// <returns><see langword="True"/> if specified view is supported; otherwise <see langword="false"/>.</returns>
		public bool IsDocumentViewSupported(string moniker, string view)
		{
			return (view == ViewKind.Primary);
		}
	}
}
