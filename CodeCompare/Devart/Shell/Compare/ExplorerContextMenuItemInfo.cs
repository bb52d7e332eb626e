using System.Collections.Generic;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// The file manager's own menu for the given paths.
	/// </summary>
	public class ExplorerContextMenuItemInfo : ContextMenuItemInfo
	{
		public ExplorerContextMenuItemInfo(List<string> paths)
		{
			Paths = paths;
		}

		public List<string> Paths { get; private set; }
	}
}
