namespace Devart.Shell
{
	/// <summary>Keyboard shortcut schemes and the active shortcut context.</summary>
	public interface IShortcutManager
	{
		IShortcutScheme ActiveScheme { get; }

		IShortcutContext ActiveContext { get; }
	}
}
