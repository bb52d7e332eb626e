/*
 * Declares the members a Find command needs from a searchable view. Find, FindAll, MarkAll and
 * ReplaceAll take the search text, options and a Regex together, while ReplaceCurrent takes a
 * Match instead. FindNext takes no arguments, so it works from state kept by an earlier Find.
 * FindAll and ReplaceAll fill a caller's result list, which GoToResult and TrackResults take back
 * later. FirstSearch and Options can be set between calls.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Devart.Shell
{
	/// <summary>
	/// A document view that can be searched (and maybe replaced in) by the Find commands.
	/// </summary>
	public interface ITextSearchProvider
	{
		TextSearchOptions Options { get; set; }

		FindReplaceOperations SupportedOperations { get; }

		bool FirstSearch { get; set; }

		string DocumentMoniker { get; }

		string DocumentView { get; }

		Guid EditorFactoryId { get; }

		string CurrentText { get; }

		ITargetSelection TargetSelection { get; }

		void Release();

		bool Find(string what, TextSearchOptions options, Regex regex);

		bool FindNext();

		bool FindAll(string what, TextSearchOptions options, Regex regex, IList<ISearchResult> results);

		int MarkAll(string what, TextSearchOptions options, Regex regex, bool clearResults);

		bool ReplaceCurrent(string what, TextSearchOptions options, Match match);

		int ReplaceAll(string what, string replaceWith, TextSearchOptions options, Regex regex, IList<ISearchResult> results);

		void GoToResult(ISearchResult result);

		void TrackResults(IList<ISearchResult> results);

		void SearchIncremental(bool back, bool caseSensetive);
	}
}
