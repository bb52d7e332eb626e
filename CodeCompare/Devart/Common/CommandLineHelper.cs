namespace Devart.Common
{
	/// <summary>
	/// Quoting of command-line arguments.
	/// </summary>
	public static class CommandLineHelper
	{
		/// <summary>
		/// The path in double quotes; a trailing backslash is doubled so it does not escape the
		/// closing quote.
		/// </summary>
		public static string GetQuotedPath(string path)
		{
			path = path ?? string.Empty;
			if (path.EndsWith("\\") && !path.EndsWith("\\\\"))
			{
				path += "\\";
			}
			return "\"" + path + "\"";
		}

		/// <summary>
		/// The value in double quotes, inner quotes escaped with a backslash.
		/// </summary>
		public static string GetQuotedParam(string value)
		{
			return "\"" + (value ?? string.Empty).Replace("\"", "\\\"") + "\"";
		}
	}
}
