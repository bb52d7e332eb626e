namespace Devart.Shell
{
	/// <summary>
	/// A view that hands the Find commands its search targets.
	/// </summary>
	public interface ISearchable
	{
		int ItemCount { get; }

		ITextSearchProvider NextTarget { get; }

		ITextSearchProvider SearchTarget { get; }

		void SetSearchFilter(string filter);
	}
}
