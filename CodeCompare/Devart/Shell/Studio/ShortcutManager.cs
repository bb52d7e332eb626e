namespace Devart.Shell.Studio
{
	/// <summary>
	/// The shortcut manager. No shortcut scheme is defined in this shell, so there is no active
	/// scheme or context.
	/// </summary>
	public sealed class ShortcutManager : IShortcutManager
	{
		public IShortcutScheme ActiveScheme
		{
			get { return null; }
		}

		public IShortcutContext ActiveContext
		{
			get { return null; }
		}
	}
}
