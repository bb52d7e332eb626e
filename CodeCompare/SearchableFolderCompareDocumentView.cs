/*
 * Shows a folder comparison inside a document window and serves find requests for it. The
 * constructor takes the comparison arguments stored under the document's moniker and builds a
 * FolderCompareControl that fills the view. Searching runs through that control's SearchHelper.
 * Find and FindAll first call PrepareSearch to turn the query into a regex held in CurrentRegex
 * and Options. The helper then tests each compared node with CmpRegex. FindNext needs a prior Find
 * or FindAll, and replace and mark requests do nothing. The nested FolderCompareSearchResult wraps
 * each hit for the results list, and ViewGuids holds three fixed identifiers.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Devart.Common.IoC;

using Devart.Shell;
using Devart.Shell.Controls;

using Devart.FolderCompare;
using Devart.Shell.CommonRes;

/// <summary>
/// Represents folder compare document view.
/// </summary>
internal sealed class FolderCompareDocumentView : IocDocumentView, ISearchable, ITargetSelection, ITextSearchProvider
{
	#region Fields

	/// <summary>
	/// Created and owned by this view; Dispose unhooks and disposes it.
	/// </summary>
	private readonly FolderCompareControl control;
	/// <summary>
	/// Resolved once in the constructor; DocumentActivatedHandler compares incoming documents with
	/// it by reference.
	/// </summary>
	private readonly IDocument document;

	#endregion

	#region Search properties

	/// <summary>
	/// Set through Options by PrepareSearch; FindAll and FindNext read the Backwards flag from it.
	/// </summary>
	private TextSearchOptions currentOptions;
	/// <summary>
	/// Stays null until the first Find or FindAll, and FindNext throws while it is null.
	/// </summary>
	private Regex currentRegex;
	
	private Regex CurrentRegex
	{
		get { return currentRegex; }
		set { currentRegex = value; }
	}

	#endregion

	#region Constructor

	public FolderCompareDocumentView(IocServiceProvider provider): base(provider)
	{
		this.document = ((IocContainer)GetServiceProvider()).Resolve<IDocument>();
		string docMoniker = this.document.Moniker;
		// The arguments are removed right after reading, so the shared map holds each entry only
		// until its view is built.
		ComparedArgs sourceArgs = ComparedArgsMap.Instance[docMoniker];
		ComparedArgsMap.Instance.Remove(docMoniker);
		control = new FolderCompareControl(provider, sourceArgs);
		control.Dock = DockStyle.Fill;
		control.DocumentNameChanged += DocumentNameChangedHandler;
		Controls.Add(control);

		// A service-wide subscription; Dispose removes it so the document service stops calling
		// into a disposed view.
		ServiceManager.Documents.DocumentActivated += DocumentActivatedHandler;
	}

	#endregion

	#region Overrided methods

	/// <summary>
	/// Gets the name of the document object.
	/// </summary>
	/// <returns>A string that represents the name of the document object.</returns>
	internal override string GetDocumentTypeName()
	{
		// Falls back to an empty name when the control is not set.
		return control != null ? control.DocumentName : string.Empty;
	}

	/// <summary>
	/// Gets a value indicating whether the document has been modified.
	/// </summary>
	internal override bool Modified
	{
		// Always false, so the view never reports unsaved changes.
		get { return false; }
	}

	/// <summary>
	/// Release all resources used by control.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		// The handlers are removed before the control is disposed, so no name change or activation
		// reaches it afterwards.
		if (disposing)
		{
			ServiceManager.Documents.DocumentActivated -= DocumentActivatedHandler;
			control.DocumentNameChanged -= DocumentNameChangedHandler;
			control.Dispose();
		}
		base.Dispose(disposing);
	}

	#endregion

	#region Private methods
	/// <summary>
	/// Raises when DocumentName changed, set Name of the document
	/// </summary>
	private void DocumentNameChangedHandler(object sender, EventArgs e)
	{
		// Copies the control's new name to the owning document and lets its window, when one
		// exists, refresh its state.
		IDocument owner = ((IocContainer)GetServiceProvider()).Resolve<IDocument>();
		owner.Name = GetDocumentTypeName();
		if (owner.Window != null)
			owner.Window.OnDocumentStateChanged();
	}

	/// <summary>
	/// Handles DocumentActivated event of the DocumentService.
	/// </summary>
	private void DocumentActivatedHandler(IDocument value)
	{
		// If current document activated, set focus
		if (value == document && !control.IsDisposed && control.IsHandleCreated)
			BeginInvoke(new MethodInvoker(RestoreFocus));
	}

	/// <summary>
	/// full is false for FindNext and true for FindAll; each candidate node is tested with
	/// CmpRegex.
	/// </summary>
	private SearchResult Find(bool full, bool reverse)
	{
		return control.SearchHelper.Find(full, reverse, new SearchService.MatchFunc(CmpRegex));
	}
	#region Search & Replace operations

	/// <summary>
	/// A regex passed in is used as it is, ignoring what, WholeWord and MatchCase. Otherwise what
	/// is escaped as a literal. With WholeWord, a.b becomes \ba\.b\b, and without MatchCase the
	/// regex ignores case.
	/// </summary>
	private void PrepareSearch(string what, TextSearchOptions options, Regex regex)
	{
		if (regex == null)
		{
			string pattern = Regex.Escape(what);
			if ((options & TextSearchOptions.WholeWord) == TextSearchOptions.WholeWord)
			{
				// Word boundaries are defined in accordance with Unicode standard, so they don't depend on host locale
				pattern = string.Format(@"\b{0}\b", pattern);
			}
			
			RegexOptions regexOptions = RegexOptions.Singleline;
			if ((options & TextSearchOptions.MatchCase) != TextSearchOptions.MatchCase)
			{
				regexOptions |= RegexOptions.IgnoreCase;
			}

			regex = new Regex(pattern, regexOptions);
		}

		Options = options;
		CurrentRegex = regex;
	}

	#endregion
	#endregion

	#region ISearchable Members

	/// <summary>
	/// The view is the single search target: one item, no next target, and a filter that is
	/// ignored.
	/// </summary>
	public int ItemCount { get { return 1; } }

	public ITextSearchProvider NextTarget { get { return null; } }

	public ITextSearchProvider SearchTarget
	{
		get { return this; }
	}

	public void SetSearchFilter(string filter)
	{}

	#endregion

	#region ITextSearchProvider Members

	public TextSearchOptions Options
	{
		get { return currentOptions; }
		set { currentOptions = value; }
	}

	/// <summary>
	/// No replace operation is listed, in line with the replace methods below returning without
	/// action.
	/// </summary>
	public FindReplaceOperations SupportedOperations
	{
		get
		{
			return FindReplaceOperations.Find | FindReplaceOperations.SearchIncremental | FindReplaceOperations.FindAll;
		}
	}

	/// <summary>
	/// The flag is kept in the helper's state, not in this view.
	/// </summary>
	public bool FirstSearch
	{
		get
		{
			return control.SearchHelper.State.IsFirstSearch;
		}
		set
		{
			control.SearchHelper.State.IsFirstSearch = value;
		}
	}

	/// <summary>
	/// Yields an empty moniker when the container has no IDocument.
	/// </summary>
	public string DocumentMoniker
	{ 
		get
		{
			if (((IocContainer)GetServiceProvider()).CanResolve(typeof(IDocument)))
				return ((IocContainer)GetServiceProvider()).Resolve<IDocument>().Moniker;
			return string.Empty;
		} 
	}

	public string DocumentView 
	{ 
		get 
		{
			if (((IocContainer)GetServiceProvider()).CanResolve(typeof(IDocument)))
				return ((IocContainer)GetServiceProvider()).Resolve<IDocument>().InitialView;
			return string.Empty; 
		} 
	}

	/// <summary>
	/// Yields Guid.Empty when no IDocument can be resolved.
	/// </summary>
	public Guid EditorFactoryId
	{ 
		get 
		{
			if (((IocContainer)GetServiceProvider()).CanResolve(typeof(IDocument)))
				return ((IocContainer)GetServiceProvider()).Resolve<IDocument>().EditorFactoryId;
			return Guid.Empty;
		} 
	}

	public string CurrentText
	{
		get { return string.Empty; }
	}

	public ITargetSelection TargetSelection
	{
		get { return  this; }
	}
	#region Search & Replace operations
	
	public void Release()
	{ }

	/// <summary>
	/// Marks a fresh search before preparing the query; returns false without touching the stored
	/// regex when the control has no search helper.
	/// </summary>
	public bool Find(string what, TextSearchOptions options, Regex regex)
	{
		if (control.SearchHelper != null)
		{
			control.SearchHelper.State.IsFirstSearch = true;
			PrepareSearch(what, options, regex);
			return FindNext();
		}
		return false;
	}

	/// <summary>
	/// Repeats the last prepared query in the direction given by the stored Options.
	/// </summary>
	public bool FindNext()
	{
		if (CurrentRegex == null)
		{
			throw new InvalidOperationException(CommonResXT.FindNextCommandDisabled);
		}

		if (control.SearchHelper != null)
		{
			SearchResult searchResult = Find(false, (Options & TextSearchOptions.Backwards) == TextSearchOptions.Backwards);
			if (searchResult != null)
			{
				control.SearchHelper.GoTo(searchResult);
				return true;
			}
			// No match: the first-search flag is set again, as Find does before a new search, and
			// false is returned.
			control.SearchHelper.State.IsFirstSearch = true;
		}
		return false;
	}

	/// <summary>
	/// Adds every hit to results without clearing it first, so the return value also counts entries
	/// the caller passed in.
	/// </summary>
	public bool FindAll(string what, TextSearchOptions options, Regex regex, IList<ISearchResult> results)
	{
		if (control.SearchHelper != null)
		{
			control.SearchHelper.State.IsFirstSearch = true;
			PrepareSearch(what, options, regex);

			// HideMatchingLines makes each result's Description show only the document name.
			bool displayFullText = (options & TextSearchOptions.HideMatchingLines) == TextSearchOptions.HideMatchingLines;
			bool reverse = (Options & TextSearchOptions.Backwards) == TextSearchOptions.Backwards;

			// Ends only when the helper returns null, relying on the helper's state to move past
			// each hit found.
			while (true)
			{
				SearchResult searchResult = Find(true, reverse);
				if (searchResult == null)
				{
					break;
				}
				results.Add(new FolderCompareSearchResult(GetServiceProvider(), searchResult, displayFullText));
			}
		}

		return results.Count > 0;
	}

	/// <summary>
	/// Marking and replacing are not supported here; these return 0 or false without doing
	/// anything.
	/// </summary>
	public int MarkAll(string what, TextSearchOptions options, Regex regex, bool clearResults)
	{
		return 0;
	}

	public bool ReplaceCurrent(string what, TextSearchOptions options, Match match)
	{
		return false;
	}

	public int ReplaceAll(string what, string replaceWith, TextSearchOptions options, Regex regex, IList<ISearchResult> results)
	{
		return 0;
	}

	/// <summary>
	/// When the document can no longer be resolved the result is marked NonAvailable and stays so.
	/// Only FolderCompareSearchResult items holding a helper result are navigated to.
	/// </summary>
	public void GoToResult(ISearchResult result)
	{
		if (!((IocContainer)GetServiceProvider()).CanResolve(typeof(IDocument)))
		{
			result.State = SearchResultState.NonAvailable;
		}

		if (result.State == SearchResultState.NonAvailable)
			return;

		if (control.SearchHelper != null)
		{
			FolderCompareSearchResult fileCompareResult = result as FolderCompareSearchResult;
			if (fileCompareResult != null && fileCompareResult.GetSearchResult() != null)
			{
				control.SearchHelper.GoTo(fileCompareResult.GetSearchResult());
			}
		}
	}

	/// <summary>
	/// Refreshes each result's state from the helper; results of other types keep their state.
	/// </summary>
	public void TrackResults(IList<ISearchResult> results)
	{
		if (control.SearchHelper != null)
		{
			foreach (ISearchResult result in results)
			{
				FolderCompareSearchResult folderDocSearchResult = result as FolderCompareSearchResult;
				if (folderDocSearchResult != null)
				{
					bool avaliable = control.SearchHelper.CheckAvaliable(folderDocSearchResult.GetSearchResult());

					result.State = avaliable ? SearchResultState.Available : SearchResultState.NonAvailable;
				}
			}
		}
	}

	/// <summary>
	/// Incremental search is listed as supported but does nothing here.
	/// </summary>
	public void SearchIncremental(bool back, bool caseSensetive)
	{ }

	#endregion

	#endregion

	#region ITargetSelection Members

	/// <summary>
	/// The empty accessors drop every handler; together with IsEmpty and an empty rectangle, the
	/// view never reports a selection.
	/// </summary>
	public event EventHandler TargetSelectionChanged
	{
		add { } remove { }
	}

	public bool IsEmpty { get { return true; } }

	public Rectangle SelectionRectangle { get { return Rectangle.Empty; } }

	#endregion

	#region FolderCompareSearchResult

	/// <summary>
	/// This class implements the ISearchResult interface for the folder compare document.
	/// </summary>
	public sealed class FolderCompareSearchResult : ISearchResult
	{
		#region Fields

		/// <summary>
		/// Kept so the document and control are resolved when a property is read, not when the
		/// result is created.
		/// </summary>
		private readonly IocServiceProvider provider;
		private readonly bool displayFullText;
		private readonly SearchResult result;
		/// <summary>
		/// Holds the enum's default value until GoToResult or TrackResults sets it.
		/// </summary>
		private SearchResultState state;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes new instance of <see cref="FolderCompareSearchResult"/>.
		/// </summary>
		/// <param name="provider"><see cref="IocServiceProvider"/></param>
		/// <param name="searchResult"><see cref="SearchResult"/></param>
		/// <param name="displayFullText"> If <b>true</b> only the document name of the search result will be displayed.</param>
		public FolderCompareSearchResult(IocServiceProvider provider, SearchResult searchResult, bool displayFullText)
		{
			this.provider = provider;
			this.result = searchResult;
			this.displayFullText = displayFullText;
		}

		#endregion

		#region Public methods

		public SearchResult GetSearchResult()
		{
			return result;
		}

		#endregion

		#region ISearchResult Members

		/// <summary>
		/// An individual result.
		/// </summary>
		public string Description
		{ 
			get
			{
				// Without displayFullText the text is "N [S] @L" for document name N, helper
				// result state S and location L. The setter discards any value.
				string description = ((IocContainer)provider).Resolve<FolderCompareControl>().DocumentName;
				if (displayFullText)
				{
					return description;
				}
				return description + @" [" + result.State + @"] @" + result.Location;
			}
			set
			{ }
		}

		public string LocationInfo
		{
			get { return string.Empty; }
			set { }
		}

		public string MatchTextLine
		{
			get { return string.Empty; }
			set { }
		}

		public string Moniker
		{
			get 
			{
				// Moniker checks CanResolve first; DocumentView and EditorFactoryId below resolve
				// IDocument without that check.
				if (((IocContainer)provider).CanResolve(typeof(IDocument)))
					return ((IocContainer)provider).Resolve<IDocument>().Moniker;
				return string.Empty;
			}
			set
			{}
		}

		public string DocumentView
		{
			get
			{
				return ((IocContainer)provider).Resolve<IDocument>().InitialView;
			}
			set
			{}
		}

		public Guid EditorFactoryId
		{
			get
			{
				return ((IocContainer)provider).Resolve<IDocument>().EditorFactoryId;
			}
			set
			{ }
		}

		/// <summary>
		/// State of the search result. 
		/// </summary>
		public SearchResultState State
		{
			get 
			{
				return state;
			}
			set 
			{ 
				state = value; 
			}
		}

		#endregion
	}

	#endregion

	#region Bookmarks

	/// <summary>
	/// Run through BeginInvoke from the activation handler, so it executes after the current UI
	/// message finishes.
	/// </summary>
	private void RestoreFocus()
	{
		this.control.RestoreFocus();
	}

	#endregion

	#region Functions

	/// <summary>
	/// Verify compare folder result using regex
	/// </summary>
	/// <param name="node">Result for check</param>
	/// <returns>True if the result is found</returns>
	private bool CmpRegex(FolderComparerResult node)
	{

		if ((node.SourceNode != null && CurrentRegex.IsMatch(node.SourceNode.Name)) ||
			(node.TargetNode != null && CurrentRegex.IsMatch(node.TargetNode.Name)))
			return true;

		return false;
	}
	#endregion
}

/// <summary>
/// Fixed Guid values; as static readonly fields each is parsed once per process.
/// </summary>
internal static class ViewGuids
{
	public static readonly Guid ToolWindowGuid = new Guid("78F08E00-98F3-4689-8467-6B5A03D3FCB9");
	public static readonly Guid EditorFactoryGuid = new Guid("3BDB2F41-3E86-4499-A282-78108FAF8907");
	public static readonly Guid CommandSetGuid = new Guid("F8A37D12-11C9-4d93-ABCD-CD6E0EE72ED9");
}
