using System.Collections.Generic;
using Devart.Common.Options;

namespace Devart.FileCompare
{
	/// <summary>
	/// Orders navigator items by their position in the code, or by kind and name when the sort
	/// option is on.
	/// </summary>
	public class NavigateItemComparer : IComparer<NavigateItem>
	{
		public int Compare(NavigateItem x, NavigateItem y)
		{
			if (DifferenceExplorerOptionsService.SortByTypeAndAlphabetical)
			{
				CodeElement xe = x.GetTreeItemInfo(), ye = y.GetTreeItemInfo();
				int byType = (xe != null ? (int)xe.Type : 0).CompareTo(ye != null ? (int)ye.Type : 0);
				if (byType != 0)
					return byType;
				return string.CompareOrdinal(x.Text, y.Text);
			}
			return x.OrderNumber.CompareTo(y.OrderNumber);
		}
	}
}
