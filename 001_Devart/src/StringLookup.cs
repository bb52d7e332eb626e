using System;

/// <summary>
/// Access to the app's hidden strings. Nothing is decoded: each accessor returns a placeholder
/// made from the number alone ("s" + number), so equal numbers give equal strings.
/// </summary>
internal static class StringLookup
{
	public static string Get(int id)
	{
		return "s" + id;
	}

	public static string hn(int id)
	{
		return "s" + id;
	}

	public static string GetResourceString(int id)
	{
		return "s" + id;
	}
}
