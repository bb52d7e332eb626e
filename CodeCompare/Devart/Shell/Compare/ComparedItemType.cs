namespace Devart.Shell.Compare
{
	/// <summary>
	/// What a compared item is: a plain file or folder, a side of a merge (mine, theirs, base,
	/// result), or a state shown by the path box marker. None marks an empty slot.
	/// </summary>
	public enum ComparedItemType
	{
		None = 0,
		NotDefined,
		/// <summary>
		/// A plain compared file is no side of a merge: it shares NotDefined's value, so a
		/// comparison of several plain files has no merge result to choose.
		/// </summary>
		File = NotDefined,
		Unknown,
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
