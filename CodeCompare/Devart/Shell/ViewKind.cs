namespace Devart.Shell
{
	/// <summary>Names of the standard document views.</summary>
	public static class ViewKind
	{
		public const string Primary = "Primary";
	}
}
