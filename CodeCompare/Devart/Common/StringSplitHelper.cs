namespace Devart.Common
{
	/// <summary>Splits text into lines at \r\n, \n or \r.</summary>
	public static class StringSplitHelper
	{
		public static string[] GetLines(string text)
		{
			if (string.IsNullOrEmpty(text))
				return new string[] { string.Empty };
			return text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
		}
	}
}
