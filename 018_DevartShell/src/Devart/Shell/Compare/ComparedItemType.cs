namespace Devart.Shell.Compare
{
	/// <summary>
	/// What a compared item is, and its role in a merge or a folder comparison.
	/// </summary>
	public enum ComparedItemType
	{
		None,
		NotDefined,
		Unknown,
		File,
		TextFile,
		Code,
		Bitmap,
		Folder,
		BaseFile,
		BaseFilePart,
		MyFile,
		TheirFile,
		ResultFile,
		Missing,
		NotEqualDependent,
		NotEqualIndependent,
		Offtopic,
	}
}
