using System;
using System.IO;

namespace Devart.Common
{
	/// <summary>
	/// Path tests and normalisation shared by the comparison code. Paths compare the way the
	/// Windows file system does: without regard to case, with '\' and '/' alike and trailing
	/// separators ignored.
	/// </summary>
	public static class PathHelper
	{
		private static readonly char[] Separators = new char[] { '\\', '/' };

		public static bool PathsAreEqual(string first, string second)
		{
			if (first == null || second == null)
			{
				return first == second;
			}
			return string.Equals(Normalize(first), Normalize(second), StringComparison.OrdinalIgnoreCase);
		}

		public static bool DirectoryExists(string path)
		{
			return !string.IsNullOrEmpty(path) && Directory.Exists(path);
		}

		public static bool IsEmptyDirectory(string path)
		{
			using (var entries = Directory.EnumerateFileSystemEntries(path).GetEnumerator())
			{
				return !entries.MoveNext();
			}
		}

		public static bool IsInTempDirectory(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return false;
			}
			string temp = Normalize(Path.GetFullPath(Path.GetTempPath()));
			string full = Normalize(Path.GetFullPath(path));
			return full.Length > temp.Length && full.StartsWith(temp, StringComparison.OrdinalIgnoreCase)
				&& full[temp.Length] == '/';
		}

		/// <summary>
		/// Trims blanks and quotes and drops trailing separators, except the one a root needs.
		/// </summary>
		public static void SetCanonicalFolderPath(ref string path)
		{
			if (path == null)
			{
				return;
			}
			path = path.Trim().Trim('"').Trim();
			string root = Path.GetPathRoot(path);
			while (path.Length > 1 && path.Length > (root ?? string.Empty).Length && path.IndexOfAny(Separators, path.Length - 1) >= 0)
			{
				path = path.Substring(0, path.Length - 1);
			}
		}

		private static string Normalize(string path)
		{
			string result = path.Replace('\\', '/');
			while (result.Length > 1 && result.EndsWith("/", StringComparison.Ordinal))
			{
				result = result.Substring(0, result.Length - 1);
			}
			return result;
		}
	}
}
