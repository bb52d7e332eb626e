using System;
using System.Security.Cryptography;
using System.Text;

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

	/// <summary>
	/// A placeholder is no GUID text, so GUIDs kept as hidden strings are made from the
	/// placeholder's hash: equal placeholders give equal GUIDs.
	/// </summary>
	public static Guid GuidOf(string placeholder)
	{
		using (MD5 md5 = MD5.Create())
		{
			return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(placeholder)));
		}
	}
}
