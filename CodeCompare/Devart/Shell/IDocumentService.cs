/*
 * Declares the registry of open documents, enumerable directly or through Documents, with Count
 * and the active document. Factories are registered by GUID, and OpenDocument names the factory to
 * use by that GUID. CloseDocument takes SaveOptions for unsaved changes and returns a bool; events
 * report activation, closing, closed and saving.
 */
using System;
using System.Collections.Generic;

namespace Devart.Shell
{
	/// <summary>Open documents, their factories and their life-cycle events.</summary>
	public interface IDocumentService : IEnumerable<IDocument>
	{
		event DocumentEventHandler DocumentActivated;

		event DocumentEventHandler DocumentClosed;

		event DocumentClosingEventHandler DocumentClosing;

		event DocumentSavingEventHandler DocumentSaving;

		IDocument ActiveDocument { get; set; }

		int Count { get; }

		IList<IDocument> Documents { get; }

		void RegisterDocumentFactory(Guid guid, IDocumentFactory factory);

		bool IsFileDocument(string moniker);

		IDocument OpenDocument(string moniker, Guid factoryGuid, bool createNew);

		bool CloseDocument(IDocument document, SaveOptions options);
	}
}
