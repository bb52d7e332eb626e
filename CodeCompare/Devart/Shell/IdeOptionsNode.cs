namespace Devart.Shell
{
	/// <summary>
	/// The environment option group. Its name is the hidden name the app's shell creates its
	/// option group under, so every lookup reaches that one group.
	/// </summary>
	public static class IdeOptionsNode
	{
		public static readonly string IDENode = StringLookup.Get(-326497442);
	}
}
