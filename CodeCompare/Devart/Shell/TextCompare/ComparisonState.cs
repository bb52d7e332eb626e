namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// The state of a compared block, region or code element. A block pair is Different when
	/// lines changed on both sides, LeftOnly when lines exist only in the source (left) and
	/// RightOnly when they exist only in the target (right). Some is a mix of states.
	/// </summary>
	public enum ComparisonState
	{
		Unknown = 0,
		None,
		Identical,
		Modified,
		Different,
		LeftOnly,
		RightOnly,
		Moved,
		Some
	}
}
