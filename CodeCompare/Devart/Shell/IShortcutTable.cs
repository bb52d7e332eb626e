namespace Devart.Shell
{
	/// <summary>The shortcuts of one context.</summary>
	public interface IShortcutTable
	{
		IShortcutTableEntry FindEntry(ICommand command);
	}
}
