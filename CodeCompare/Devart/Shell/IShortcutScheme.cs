namespace Devart.Shell
{
	/// <summary>A set of shortcut tables, one per context.</summary>
	public interface IShortcutScheme
	{
		IShortcutTables ShortcutTables { get; }
	}
}
