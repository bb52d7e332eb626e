using System.Collections.Generic;

namespace Devart.Shell
{
	/// <summary>A parsed command line: its options and its plain arguments.</summary>
	public interface ICommandLine
	{
		string Text { get; }

		string ExecutablePath { get; }

		IList<string> Arguments { get; }

		IList<ICommandLineOption> Options { get; }

		bool HasOption(string optionName);

		ICommandLineOption GetOption(string optionName);

		IList<ICommandLineOption> GetOptionAttributes(string optionName);
	}
}
