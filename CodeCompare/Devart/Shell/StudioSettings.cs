namespace Devart.Shell
{
	/// <summary>Names of the shell's option groups.</summary>
	public static class StudioSettings
	{
		/// <summary>The environment options: the same group as <see cref="IdeOptionsNode.IDENode"/>.</summary>
		public static readonly string NodeOptions = IdeOptionsNode.IDENode;

		/// <summary>The text editor options.</summary>
		public const string NodeAutoText = "TextEditor";
	}
}
