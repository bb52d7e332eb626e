namespace Devart.Shell
{
	/// <summary>Shortcut tables by context name; a missing context gives null.</summary>
	public interface IShortcutTables
	{
		IShortcutTable this[string contextName] { get; }
	}
}
