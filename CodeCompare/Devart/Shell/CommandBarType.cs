namespace Devart.Shell
{
	/// <summary>Kinds of command bars.</summary>
	public enum CommandBarType
	{
		Toolbar,
		SubBar,
		PopupMenu
	}
}
