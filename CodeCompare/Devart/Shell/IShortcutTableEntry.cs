namespace Devart.Shell
{
	/// <summary>A shortcut: its first key and the optional second key of a chord.</summary>
	public interface IShortcutTableEntry
	{
		int FirstKey { get; }

		int SecondKey { get; }
	}
}
