using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Devart.Shell;
using Devart.Shell.Studio;
using Xunit;

public class FindTests
{
    class Target : ITextSearchProvider
    {
        public readonly List<string> Calls = new List<string>();
        public bool Find(string what, TextSearchOptions options, Regex regex) { Calls.Add("Find " + what + " " + options); return true; }
        public bool FindNext() { Calls.Add("FindNext"); return true; }
        public TextSearchOptions Options { get; set; }
        public FindReplaceOperations SupportedOperations => FindReplaceOperations.Find;
        public bool FirstSearch { get; set; }
        public string DocumentMoniker => null;
        public string DocumentView => null;
        public Guid EditorFactoryId => Guid.Empty;
        public string CurrentText => null;
        public ITargetSelection TargetSelection => null;
        public void Release() { }
        public bool FindAll(string what, TextSearchOptions options, Regex regex, IList<ISearchResult> results) => false;
        public int MarkAll(string what, TextSearchOptions options, Regex regex, bool clearResults) => 0;
        public bool ReplaceCurrent(string what, TextSearchOptions options, Match match) => false;
        public int ReplaceAll(string what, string replaceWith, TextSearchOptions options, Regex regex, IList<ISearchResult> results) => 0;
        public void GoToResult(ISearchResult result) { }
        public void TrackResults(IList<ISearchResult> results) { }
        public void SearchIncremental(bool back, bool caseSensetive) { }
    }

    [Fact]
    public void FindNextGoesOnInTheSearchedTargetAndStartsTheSameSearchInAnother()
    {
        var search = new SearchState();
        Target first = new Target(), second = new Target();
        search.Find(first, "x", TextSearchOptions.MatchCase);
        search.FindNext(first);
        search.FindNext(second);
        Assert.Equal(new[] { "Find x MatchCase", "FindNext" }, first.Calls);
        Assert.Equal(new[] { "Find x MatchCase" }, second.Calls);
    }
}
