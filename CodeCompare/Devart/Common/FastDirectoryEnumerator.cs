using System.Collections.Generic;
using System.IO;

namespace Devart.Common
{
	/// <summary>
	/// Lists files by pattern. The named-pipe namespace (\\.\Pipe\) lists the live pipes, which Mono
	/// keeps as CoreFxPipe_&lt;name&gt; sockets in the temp folder; their names come back without that prefix.
	/// A socket whose process has ended stays behind as a file, so only the sockets that the system
	/// lists as bound (/proc/net/unix) count as live.
	/// </summary>
	public static class FastDirectoryEnumerator
	{
		private const string PipeNamespace = @"\\.\Pipe\";
		private const string PipeSocketPrefix = "CoreFxPipe_";
		private const string BoundSockets = "/proc/net/unix";

		public static IEnumerable<FileData> GetFiles(string path, string searchPattern, SearchOption searchOption)
		{
			var files = new List<FileData>();
			if (string.Equals(path, PipeNamespace, System.StringComparison.OrdinalIgnoreCase))
			{
				HashSet<string> live = File.Exists(BoundSockets) ? GetBoundSockets() : null;
				foreach (string file in Directory.GetFiles(Path.GetTempPath(), PipeSocketPrefix + searchPattern))
					if (live == null || live.Contains(Path.GetFullPath(file)))
						files.Add(new FileData(file, Path.GetFileName(file).Substring(PipeSocketPrefix.Length)));
			}
			else
			{
				foreach (string file in Directory.GetFiles(path, searchPattern, searchOption))
					files.Add(new FileData(file, Path.GetFileName(file)));
			}
			return files;
		}

		/// <summary>The paths of the bound sockets: the last column of each line after the header.</summary>
		private static HashSet<string> GetBoundSockets()
		{
			var paths = new HashSet<string>();
			foreach (string line in File.ReadAllLines(BoundSockets))
			{
				int start = line.IndexOf(" /", System.StringComparison.Ordinal);
				if (start >= 0)
					paths.Add(line.Substring(start + 1));
			}
			return paths;
		}
	}
}
