namespace Devart.Shell.Compare
{
	/// <summary>
	/// What a compared item is: a plain file or folder, a side of a merge (mine, theirs, base,
	/// result), or a state shown by the path box marker.
	/// </summary>
	public enum ComparedItemType
	{
		None = 0,
		NotDefined,
		Unknown,
		File,
		TextFile,
		Folder,
		Code,
		Bitmap,
		Resource,
		BaseFile,
		BaseFilePart,
		MyFile,
		TheirFile,
		ResultFile,
		MergeResult,
		Missing,
		NotEqualDependent,
		NotEqualIndependent,
		Offtopic
	}
}
