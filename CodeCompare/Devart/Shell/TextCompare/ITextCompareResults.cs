namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// The differences found between two texts: SourceBlocks[i] and TargetBlocks[i] form a pair
	/// and share one result. Pairs are ordered by line. An inserted or deleted block has an empty
	/// partner scope that marks the place on the other side. A pair in State Identical holds
	/// lines that differ only in what the ignore options hide: no change, but it keeps the lines
	/// between pairs corresponding one to one.
	/// </summary>
	public interface ITextCompareResults
	{
		IComparedBlocks SourceBlocks { get; }

		IComparedBlocks TargetBlocks { get; }
	}
}
