using System.Collections.Generic;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// The items of one context menu, in order, and the key of the action group they belong to.
	/// Null items are skipped.
	/// </summary>
	public class ContextMenuInfo
	{
		public ContextMenuInfo(string groupKey, IList<ContextMenuItemInfo> items)
		{
			GroupKey = groupKey;
			Items = items;
		}

		public string GroupKey { get; private set; }

		public IList<ContextMenuItemInfo> Items { get; private set; }
	}
}
