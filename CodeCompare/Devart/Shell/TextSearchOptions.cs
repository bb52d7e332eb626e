using System;

namespace Devart.Shell
{
	/// <summary>
	/// How a text search matches and walks.
	/// </summary>
	[Flags]
	public enum TextSearchOptions
	{
		None = 0,
		MatchCase = 1,
		WholeWord = 2,
		Backwards = 4,
		HideMatchingLines = 8
	}
}
