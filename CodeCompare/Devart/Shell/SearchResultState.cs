namespace Devart.Shell
{
	/// <summary>
	/// Whether a found item can still be gone to.
	/// </summary>
	public enum SearchResultState
	{
		Available,
		NonAvailable
	}
}
