using System;

namespace Devart.Common.Options
{
	/// <summary>
	/// View options of the structure navigator shared by all comparisons: hide identical members,
	/// sort by kind and name. Each change raises OptionsChanged.
	/// </summary>
	public static class DifferenceExplorerOptionsService
	{
		private static bool hideIdenticalMembers;
		private static bool sortByTypeAndAlphabetical;

		public static event EventHandler OptionsChanged;

		public static bool HideIdenticalMembers
		{
			get { return hideIdenticalMembers; }
			set
			{
				hideIdenticalMembers = value;
				OnOptionsChanged();
			}
		}

		public static bool SortByTypeAndAlphabetical
		{
			get { return sortByTypeAndAlphabetical; }
			set
			{
				sortByTypeAndAlphabetical = value;
				OnOptionsChanged();
			}
		}

		private static void OnOptionsChanged()
		{
			EventHandler handler = OptionsChanged;
			if (handler != null)
				handler(null, EventArgs.Empty);
		}
	}
}
