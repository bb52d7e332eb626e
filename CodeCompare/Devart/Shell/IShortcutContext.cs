namespace Devart.Shell
{
	/// <summary>A named shortcut context.</summary>
	public interface IShortcutContext
	{
		string Name { get; }
	}
}
