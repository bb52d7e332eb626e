namespace Devart.Common
{
	/// <summary>
	/// Access to the package's hidden strings. Nothing is decoded: like the app's StringLookup it
	/// returns a placeholder made from the number alone ("s" + number).
	/// </summary>
	public static class ResourceStrings
	{
		public static string ResolveString(int id)
		{
			return "s" + id;
		}
	}
}
