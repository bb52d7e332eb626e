namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// How a region of the base changed in a three-way comparison: on the mine side only, on the
	/// theirs side only, on both sides the same way, or on both sides differently (a conflict).
	/// </summary>
	public enum MergeBlockKind
	{
		MineOnly,
		TheirsOnly,
		BothSame,
		Conflict
	}
}
