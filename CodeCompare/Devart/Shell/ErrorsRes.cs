namespace Devart.Shell
{
	/// <summary>Error message formats of the shell.</summary>
	public static class ErrorsRes
	{
		public const string FileSizeTooLarge = "The file '{0}' is too large to be opened.";
	}
}
