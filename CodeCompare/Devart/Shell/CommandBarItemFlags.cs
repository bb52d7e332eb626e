using System;

namespace Devart.Shell
{
	/// <summary>Placement flags of a bar control.</summary>
	[Flags]
	public enum CommandBarItemFlags
	{
		None = 0,
		BeginGroup = 1
	}
}
