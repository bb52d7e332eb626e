namespace Devart.Shell.Compare
{
	/// <summary>What the browse button of a path box chooses.</summary>
	public enum BrowseControlMode
	{
		Opendialog,
		FolderDialog
	}
}
