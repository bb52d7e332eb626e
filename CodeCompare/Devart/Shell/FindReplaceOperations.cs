using System;

namespace Devart.Shell
{
	/// <summary>
	/// Search operations a search target supports.
	/// </summary>
	[Flags]
	public enum FindReplaceOperations
	{
		None = 0,
		Find = 1,
		SearchIncremental = 2,
		FindAll = 4
	}
}
