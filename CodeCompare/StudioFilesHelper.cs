using Devart.FileCompare;
using Devart.Shell;

/// <summary>Tells whether a compared file is a new, unsaved studio document.</summary>
internal sealed class StudioFilesHelper : IStudioFilesHelper
{
	// constructors
	public StudioFilesHelper()
	{
	}

	// IStudioFilesHelper members
	public bool IsFileNew(FileCompareUnit unit)
	{
		// The cast throws if the unit's editor is not an ITextEditor; a null document counts as
		// not new.
		IDocument document = ((ITextEditor)unit.Editor).Document;
		return document != null && document.IsNew;
	}
}
