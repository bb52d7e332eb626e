/*
 * Holds a file's timestamp and attribute flags for the TryGetStamp and TrySetStamp operations.
 */
using System;

internal struct FileStamp
{
	public DateTime Timestamp;
	public bool IsReadOnly;
	public bool IsHidden;
	public bool IsSystem;
	public bool IsArchive;
	public bool IsCompressed;
}
