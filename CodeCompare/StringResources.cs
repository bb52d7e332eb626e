/// <summary>
/// Access to hidden strings. Nothing is decoded: each id gives the placeholder "s" + id, so equal
/// ids give equal strings.
/// </summary>
internal static class StringResources
{
	public static string ResolveString(int id)
	{
		return "s" + id;
	}
}
