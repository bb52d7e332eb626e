using System;

namespace Devart.Shell
{
	/// <summary>
	/// One item found by a Find All: what and where it is, and in which document.
	/// </summary>
	public interface ISearchResult
	{
		string Description { get; set; }

		string LocationInfo { get; set; }

		string MatchTextLine { get; set; }

		string Moniker { get; set; }

		string DocumentView { get; set; }

		Guid EditorFactoryId { get; set; }

		SearchResultState State { get; set; }
	}
}
