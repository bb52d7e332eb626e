namespace Devart.CodeEditor.Properties
{
	/// <summary>
	/// Command identifiers of the Code Editor; an identifier is its resource name.
	/// </summary>
	internal static class Resources_Commands
	{
		public static string GetString(string name)
		{
			return name;
		}
	}
}
