using System.Collections.Generic;
using System.IO;

namespace Devart.Common
{
	/// <summary>
	/// Lists files by pattern. The named-pipe namespace (\\.\Pipe\) lists the live pipes, which Mono
	/// keeps as CoreFxPipe_&lt;name&gt; sockets in the temp folder; their names come back without that prefix.
	/// </summary>
	public static class FastDirectoryEnumerator
	{
		private const string PipeNamespace = @"\\.\Pipe\";
		private const string PipeSocketPrefix = "CoreFxPipe_";

		public static IEnumerable<FileData> GetFiles(string path, string searchPattern, SearchOption searchOption)
		{
			var files = new List<FileData>();
			if (string.Equals(path, PipeNamespace, System.StringComparison.OrdinalIgnoreCase))
			{
				foreach (string file in Directory.GetFiles(Path.GetTempPath(), PipeSocketPrefix + searchPattern))
					files.Add(new FileData(file, Path.GetFileName(file).Substring(PipeSocketPrefix.Length)));
			}
			else
			{
				foreach (string file in Directory.GetFiles(path, searchPattern, searchOption))
					files.Add(new FileData(file, Path.GetFileName(file)));
			}
			return files;
		}
	}
}
