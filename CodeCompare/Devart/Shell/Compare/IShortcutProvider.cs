using System;

namespace Devart.Shell.Compare
{
	/// <summary>Gives the shortcut text of the command bound to an action type.</summary>
	public interface IShortcutProvider
	{
		string GetShortcut(Type actionType);
	}
}
