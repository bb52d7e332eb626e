/// <summary>Builds names with a running index.</summary>
internal static class UniqueNameGenerator
{
	// methods
	public static string BuildIndexedName(string prefix, ref int index, string suffix)
	{
		string indexText = string.Empty;
		// Index 1 and below give no number: index 1 yields prefix+suffix, index 2 yields
		// prefix+"2"+suffix; the index always advances by one.
		if (index > 1)
		{
			indexText = index.ToString();
		}
		string result = prefix + indexText + suffix;
		index = index + 1;
		return result;
	}
}
