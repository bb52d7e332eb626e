namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// The result shared by the two blocks of a pair (source and target), so a block can find its
	/// partner after sorting.
	/// </summary>
	public interface IComparedBlockResult
	{
		ComparisonState State { get; }

		/// <summary>True when the block lies in a conflict (changed on both sides of a merge).</summary>
		bool IsConflict { get; }
	}
}
