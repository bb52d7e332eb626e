using System.Collections.Generic;

namespace Devart.Shell
{
	/// <summary>A command line option: name, value and attributes.</summary>
	public interface ICommandLineOption
	{
		string Name { get; }

		string Value { get; }

		IList<ICommandLineOption> Attributes { get; }
	}
}
