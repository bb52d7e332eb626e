using System;

namespace Devart.Shell
{
	/// <summary>How a command shows on a bar.</summary>
	[Flags]
	public enum CommandBehaviour
	{
		Default = 0,
		CheckButton = 1,
		Toggle = 2,
		CheckArrowButton = 4,
		Placeholder = 8,
		Insert = 16,
		Management = 32
	}
}
