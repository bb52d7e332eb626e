namespace Devart.FolderCompare
{
	/// <summary>
	/// Paths of the items of one side of a comparison, read through that side's file system.
	/// </summary>
	public sealed class FolderItemSource
	{
		private readonly FolderCompareControl _control;
		private readonly bool _isSource;

		internal FolderItemSource(FolderCompareControl control, bool isSource)
		{
			_control = control;
			_isSource = isSource;
		}

		/// <summary>
		/// Path of a file to open; isTemporary tells whether it is a temporary copy (never, for a
		/// folder on disk).
		/// </summary>
		public string GetFile(NodePath path, out bool isTemporary)
		{
			isTemporary = false;
			return GetText(path);
		}

		/// <summary>
		/// Full path of the item as shown to the user.
		/// </summary>
		public string GetText(NodePath path)
		{
			IFileSystemOperations fileSystem = _isSource ? _control.GetSourceFileSystem() : _control.GetTargetFileSystem();
			return fileSystem != null ? fileSystem.GetDisplayName(path) : string.Empty;
		}
	}
}
