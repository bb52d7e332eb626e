/*
 * A critical warning that carries the resource text for a folder that can't be found.
 */
using Devart.CodeCompare;

/// <summary>
/// Folder not found
/// </summary>
internal sealed class FolderNotFoundWarning : Warning
{
	public FolderNotFoundWarning()
		: base(Resources.Strings.FolderNotFoundWarningText)
	{}

	public override bool IsCritical
	{
		get { return true; }
	}
}
