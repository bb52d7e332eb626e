namespace Devart.Shell.Studio
{
	/// <summary>
	/// What the Find commands remember: the last text and options searched for and the target last
	/// searched. Find Next goes on in that target; in another one it starts the same search.
	/// </summary>
	internal sealed class SearchState
	{
		private ITextSearchProvider lastTarget;

		public string What { get; private set; }

		public TextSearchOptions Options { get; private set; }

		/// <summary>The search target of the document's active view (or of the document), when it can find.</summary>
		public static ITextSearchProvider GetTarget(IDocument document)
		{
			if (document == null)
				return null;
			ISearchable searchable = document.Window != null && document.Window.ActiveView != null ? document.Window.ActiveView.Control as ISearchable : null;
			if (searchable == null)
				searchable = document as ISearchable;
			ITextSearchProvider target = searchable != null ? searchable.SearchTarget : null;
			return target != null && (target.SupportedOperations & FindReplaceOperations.Find) != 0 ? target : null;
		}

		public bool Find(ITextSearchProvider target, string what, TextSearchOptions options)
		{
			this.What = what;
			this.Options = options;
			this.lastTarget = target;
			return target.Find(what, options, null);
		}

		public bool FindNext(ITextSearchProvider target)
		{
			if (target != this.lastTarget)
				return this.Find(target, this.What, this.Options);
			return target.FindNext();
		}
	}
}
