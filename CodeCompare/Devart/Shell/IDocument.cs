/*
 * Declares what the shell reads and sets on an open document: its names, moniker, initial view,
 * editor factory, new and modified state, undo manager and window, plus Load from a file.
 */
using System;

namespace Devart.Shell
{
	/// <summary>A document opened in the shell.</summary>
	public interface IDocument
	{
		string Name { get; set; }

		string FileName { get; set; }

		string Moniker { get; }

		string InitialView { get; }

		Guid EditorFactoryId { get; }

		bool IsNew { get; set; }

		bool Modified { get; }

		object UndoManager { get; }

		IDocumentWindow Window { get; set; }

		void Load(string fileName);
	}
}
