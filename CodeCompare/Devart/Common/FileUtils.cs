using System;
using System.IO;

namespace Devart.Common
{
	/// <summary>
	/// File facts read straight from the file system. Times are in UTC.
	/// </summary>
	public static class FileUtils
	{
		private const long Megabyte = 1024 * 1024;

		public static DateTime GetFileLastWriteTime(string path)
		{
			return File.GetLastWriteTimeUtc(path);
		}

		public static DateTime GetDirectoryLastWriteTime(string path)
		{
			return Directory.GetLastWriteTimeUtc(path);
		}

		/// <summary>
		/// Length in whole megabytes, rounded up; 0 for an empty file.
		/// </summary>
		public static int GetFileLength(string path)
		{
			long length = new FileInfo(path).Length;
			return (int)Math.Min(int.MaxValue, (length + Megabyte - 1) / Megabyte);
		}
	}
}
