namespace Devart.Shell.Compare
{
	/// <summary>
	/// How the panes of a comparison are laid out. The other versions' names for the horizontal
	/// split are the same value.
	/// </summary>
	public enum ComparisonLayout
	{
		Auto,
		VerticalLayout,
		HorizontalLayout,
		SplitHorizontally = HorizontalLayout,
		Horizontal = HorizontalLayout,
		ThreeWay,
		TwoFileMerge,
		NowVsSaved
	}
}
