/*
 * Turns the UI context of the refresh command group on or off according to whether the active
 * compare document shows merge commands. It updates on activation and validation, and clears the
 * context once no documents remain.
 */
using System.Collections;

using Devart.CodeCompare;
using Devart.Shell;

/// <summary>Activates the merge UI context when the active document shows merge commands.</summary>
internal sealed class MergeContextTracker : IUIContextTracker
{
	// constructors
	public MergeContextTracker()
	{
		ServiceManager.Documents.DocumentActivated += OnDocumentActivated;
		ServiceManager.Documents.DocumentClosed += OnDocumentClosed;
	}

	// IUIContextTracker members
	public void ValidateMergeContext()
	{
		UpdateMergeContext(ServiceManager.Documents.ActiveDocument);
	}

	// methods
	private void SetMergeContextActive(bool active)
	{
		ServiceManager.UIContexts.SetUIContextActive(CommandGroups.GetRefreshGroup(), active);
	}

	private void OnDocumentActivated(IDocument document)
	{
		UpdateMergeContext(document);
	}

	private void UpdateMergeContext(IDocument document)
	{
		// A dependent document is judged by its parent, so a child of a compare document keeps the
		// context.
		IDependedDocument dependedDocument = document as IDependedDocument;
		if (dependedDocument != null && dependedDocument.ParentDocument != null)
		{
			document = dependedDocument.ParentDocument;
		}

		FileCompareDocument compareDocument = document as FileCompareDocument;
		if (compareDocument == null)
		{
			SetMergeContextActive(false);
			return;
		}
		SetMergeContextActive(compareDocument.GetFileCompareControl().ShowMergeCommands);
	}

	private void OnDocumentClosed(IDocument document)
	{
		// Closing a document leaves the context alone until none remain.
		if (ServiceManager.Documents.Count == 0)
		{
			SetMergeContextActive(false);
		}
	}
}
