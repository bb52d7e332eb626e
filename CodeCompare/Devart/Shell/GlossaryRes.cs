namespace Devart.Shell
{
	/// <summary>Common captions of the shell: dialog buttons, view names and file filters.</summary>
	public static class GlossaryRes
	{
		public const string OkButton = "OK";
		public const string CancelButton = "Cancel";
		public const string YesButton = "&Yes";
		public const string NoButton = "&No";
		public const string Code = "Code";
		public const string Design = "Design";
		public const string UnicodeFilesFilter = "Unicode files (*.*)|*.*";
		public const string UnicodeAnsiFilesFilter = "Unicode or ANSI files (*.*)|*.*";
		public const string AnsiFilesFilter = "ANSI files (*.*)|*.*";
	}
}
