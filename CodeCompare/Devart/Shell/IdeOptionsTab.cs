namespace Devart.Shell
{
	/// <summary>
	/// Option names of the environment group; each is the hidden name the app registers the
	/// option under.
	/// </summary>
	public static class IdeOptionsTab
	{
		/// <summary>What Esc does to the current tab (a ClosingByEscBehavior).</summary>
		public static readonly string ClosingByEsc = StringLookup.Get(-326497462);
	}
}
