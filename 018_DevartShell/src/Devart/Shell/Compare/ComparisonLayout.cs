namespace Devart.Shell.Compare
{
	/// <summary>How three or more compared files are laid out.</summary>
	public enum ComparisonLayout
	{
		Auto = 0,
		SplitHorizontally,
		HorizontalLayout,
		VerticalLayout,
		ThreeWay
	}
}
