using Devart.CodeCompare;
using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.TextCompare;

/// <summary>Stub editor that reports a warning when the document could not be opened.</summary>
internal sealed class WarningTextEditor : StubTextEditorBase, IWarningProvider
{
	// fields
	private readonly IDocument document;
	private WarningCollection warnings = new WarningCollection();

	// constructors
	public WarningTextEditor(IDocument document)
	{
		this.document = document;
		// A null document means the file could not be opened, so the warning is added once here
		// and the list stays fixed afterwards.
		if (document == null)
		{
			warnings.Add(new CantOpenFileWarning());
		}
	}

	// IWarningProvider members
	public WarningCollection GetWarnings()
	{
		return warnings;
	}
}
