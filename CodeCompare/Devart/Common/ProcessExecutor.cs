using System.Diagnostics;

namespace Devart.Common
{
	/// <summary>Runs a program to its end and gives its standard output.</summary>
	public static class ProcessExecutor
	{
		/// <summary>Returns the exit code; output gets what the program wrote to standard output.</summary>
		public static int Execute(string fileName, string arguments, out string output)
		{
			ProcessStartInfo info = new ProcessStartInfo(fileName, arguments);
			info.UseShellExecute = false;
			info.CreateNoWindow = true;
			info.RedirectStandardOutput = true;
			using (Process process = Process.Start(info))
			{
				output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return process.ExitCode;
			}
		}
	}
}
