/*
 * A file system contract over NodePath locations: existence and content checks, creation, reading,
 * opening, deletion, renaming, path resolution, stamp get and set, link lookup and the temp
 * folder.
 */
using System;
using System.IO;
using Devart.FolderCompare;

internal interface IFileSystemOperations
{
	bool Exists( CompareNode node );

	bool HasContent( CompareNode node );

	bool Exists( NodePath path, bool isDirectory );

	bool TryCreate( NodePath path, bool isDirectory );

	Stream OpenRead( NodePath path );

	/// <summary>
	/// Takes an errorHandler that maps a message string to an OperationStatus, and reports
	/// cancellation through the out flag.
	/// </summary>
	Stream OpenFile( NodePath path, FileAccess access, Func<string, OperationStatus> errorHandler, out bool cancelled );

	bool TryDelete( NodePath path, bool isDirectory, bool toRecycleBin );

	bool TryRename( NodePath source, NodePath target, bool isDirectory );

	string ResolvePath( NodePath path, string name );

	bool TryGetStamp( NodePath path, ref FileStamp stamp );

	bool TrySetStamp( NodePath path, FileStamp stamp );

	string GetLinkTarget( NodePath path, out bool isLink );

	string GetDisplayName( NodePath path );

	string GetTempFolder();
}
