/*
 * Compares two folder trees in two passes and reports progress through events. PrepareTrees gets
 * roots from the optional tree providers. CompareRoots pairs children recursively into a
 * FolderComparerResult tree and raises the refresh-tree event. FinishComparison then walks that
 * tree, setting each node's state from sizes, dates and content; it raises a per-node event as
 * each node finishes and a completion event at the end. StartComparison runs these steps in that
 * order. Options are read from the parent control on each access, so changes between calls take
 * effect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Devart.Common;
using Devart.FolderCompare;
using Devart.Shell.Compare;
using ArgumentNullException = System.ArgumentNullException;
using EventHandler = System.EventHandler;
using Exception = System.Exception;
using IDisposable = System.IDisposable;
using InvalidOperationException = System.InvalidOperationException;
using IOException = System.IO.IOException;
using Math = System.Math;
using OperationCanceledException = System.OperationCanceledException;
using UnauthorizedAccessException = System.UnauthorizedAccessException;

internal sealed class FolderComparisonEngine {
	private readonly FolderCompareControl _parentControl;
	private readonly ITreeProvider _sourceProvider;
	private readonly ITreeProvider _targetProvider;
	/// <summary>
	/// These providers open files and answer HasContent. CheckNodesLength and CheckNodesModifyDate
	/// cast them to INodeInfoProvider, so they must implement that interface too or those casts
	/// throw InvalidCastException.
	/// </summary>
	private readonly IFileSystemOperations _sourceNodeProvider;
	private readonly IFileSystemOperations _targetNodeProvider;

	private event EventHandler<FCCompareNodeCompletedEventArgs> CompareNodeCompletedEvent;
	private event EventHandler<FCCompareCompletedEventArgs> CompareCompletedEvent;
	private event EventHandler<FCRefreshTreeCompletedEventArgs> RefreshTreeCompletedEvent;

	/// <summary>
	/// With this overload PrepareTrees yields two null roots, so roots given to CompareRoots have
	/// to come from elsewhere.
	/// </summary>
	public FolderComparisonEngine(FolderCompareControl parentControl, IFileSystemOperations sourceNodeProvider, IFileSystemOperations targetNodeProvider)
		: this(parentControl, null, null, sourceNodeProvider, targetNodeProvider) {
	}

	public FolderComparisonEngine(FolderCompareControl parentControl, ITreeProvider sourceProvider, ITreeProvider targetProvider,
		IFileSystemOperations sourceNodeProvider, IFileSystemOperations targetNodeProvider) {
		_parentControl = parentControl;
		_sourceProvider = sourceProvider;
		_targetProvider = targetProvider;
		_sourceNodeProvider = sourceNodeProvider;
		_targetNodeProvider = targetNodeProvider;
	}

	/// <summary>
	/// Read through the parent control on every access, never cached here.
	/// </summary>
	private FolderCompareOptions Options {
		get { return _parentControl.Options; }
	}

	/// <summary>
	/// A side whose tree provider is null yields a null root.
	/// </summary>
	public void PrepareTrees(out CompareNode sourceRoot, out CompareNode targetRoot) {
		sourceRoot = null;
		targetRoot = null;

		if (_sourceProvider != null)
			sourceRoot = _sourceProvider.PrepareTree(Options);

		if (_targetProvider != null)
			targetRoot = _targetProvider.PrepareTree(Options);
	}

	/// <summary>
	/// Builds only the paired tree structure. States stay as set at construction (Unknown for
	/// pairs, OnlyInSource or OnlyInTarget for one-sided nodes) until FinishComparison runs
	/// CompareContent over the tree. The refresh-tree event fires once the structure is complete.
	/// </summary>
	public FolderComparerResult CompareRoots(CompareNode sourceRoot, CompareNode targetRoot) {
		FolderComparerResult resultNode = new FolderComparerResult(sourceRoot, targetRoot, ComparisonState.Unknown);
		bool hasShownContent;
		CompareNested(resultNode, out hasShownContent);

		OnRefreshTreeCompleted(resultNode);

		return resultNode;
	}

	/// <summary>
	/// With needCompareContent false, a file pair keeps its existing state unless that state is
	/// still Unknown. Folder states are recomputed from their children either way.
	/// </summary>
	public FolderComparerResult FinishComparison(FolderComparerResult resultNode, bool needCompareContent) {
		CompareContent(resultNode, needCompareContent);

		OnCompareCompleted(resultNode);

		return resultNode;
	}

	public void StartComparison() {
		try {
			CompareNode sourceRoot = null;
			CompareNode targetRoot = null;

			PrepareTrees(out sourceRoot, out targetRoot);
			FolderComparerResult result = CompareRoots(sourceRoot, targetRoot);
			FinishComparison(result, true);
		}
		catch (Exception ex) {
			// Any exception from the three steps is passed to SafeInvoker.BeginInvoke with
			// OnOperationFailed, rather than calling the parent control inline.
			SafeInvoker.BeginInvoke(new Action<Exception>(OnOperationFailed), ex);
		}
	}

	/// <summary>
	/// Recomputes states and raises per-node events but, unlike FinishComparison, raises no
	/// completion event.
	/// </summary>
	public void Refresh(FolderComparerResult resultNode) {
		CompareContent(resultNode, true);
	}

	private void OnOperationFailed(Exception ex) {
		_parentControl.OnOperationFailed(ex);
	}

	/// <summary>
	/// Sort order puts null first, then folders before files, then names by StrCmpLogicalW, which
	/// compares digit runs numerically, so "file2" precedes "file10". A null Name compares as
	/// empty.
	/// </summary>
	private int CompareNodesByName(CompareNode node1, CompareNode node2) {
		if (node1 == null) {
			if (node2 == null)
				return 0;
			return -1;
		}
		if (node2 == null)
			return 1;

		var node1IsFolder = node1 is IFolderNode;
		var node2IsFolder = node2 is IFolderNode;

		if (node1IsFolder != node2IsFolder) {
			if (!node1IsFolder)
				return 1;
			return -1;
		}

		return UnsafeNativeMethods.StrCmpLogicalW(node1.Name ?? String.Empty, node2.Name ?? String.Empty);
	}

	/// <summary>
	/// Recursively pairs the children of a folder pair. hasShownContent reports whether any file
	/// lies anywhere below; a file pair itself reports true. With IsHideEmptyFolders on, a nested
	/// folder pair with no file below it is left out of the tree.
	/// </summary>
	private void CompareNested(FolderComparerResult resultNode, out bool hasShownContent) {
		if (resultNode.IsFolder) {
			hasShownContent = false;
			List<CompareNode> sourceChildren = new List<CompareNode>();
			List<CompareNode> targetChildren = new List<CompareNode>();

			// The casts assume that the non-null sides of a folder result are IFolderNode
			// instances.
			if (resultNode.SourceNode != null)
				sourceChildren.AddRange(((IFolderNode)resultNode.SourceNode).Children);
			// Sorting fixes the order children are added: matched pairs in source order, then
			// unmatched source nodes, then unmatched target nodes.
			sourceChildren.Sort(CompareNodesByName);

			if (resultNode.TargetNode != null)
				targetChildren.AddRange(((IFolderNode)resultNode.TargetNode).Children);
			targetChildren.Sort(CompareNodesByName);

			// compare children found on both sides
			for (int i = 0; i < sourceChildren.Count; i++) {
				CompareNode node1 = sourceChildren[i];
				// Matching is by name and kind, so a child pairs up with the target child of the
				// same name that is also a folder or also a file.
				CompareNode node2 = FindNodeInCollection(targetChildren, node1);

				if (node2 != null)
				{
					bool nestedHasShownContent;
					FolderComparerResult nestedResultNode = new FolderComparerResult(node1, node2, ComparisonState.Unknown);
					CompareNested(nestedResultNode, out nestedHasShownContent);
					hasShownContent |= nestedHasShownContent;

					if (!Options.IsHideEmptyFolders || nestedHasShownContent)
						resultNode.Add(nestedResultNode);

					// Removing both matched nodes leaves only unmatched ones for the loops below.
					// The i-- offsets the shift so the element that slid into index i is not
					// skipped. Example: with [a, b, c], matching a removes it, i returns to 0, and
					// b is checked next.
					sourceChildren.Remove(node1);
					targetChildren.Remove(node2);
					i--;
				}
			}

			foreach (CompareNode node in sourceChildren) {
				bool nestedHasShownContent;
				AddChildNode(resultNode, node, true, out nestedHasShownContent);
				hasShownContent |= nestedHasShownContent;
			}

			foreach (CompareNode node in targetChildren) {
				bool nestedHasShownContent;
				AddChildNode(resultNode, node, false, out nestedHasShownContent);
				hasShownContent |= nestedHasShownContent;
			}
		}
		else {
			hasShownContent = true;
		}
	}

	/// <summary>
	/// Adds a node present on one side only, with isSourceMode choosing OnlyInSource or
	/// OnlyInTarget. A folder's whole subtree gets that same state. Nodes that are neither
	/// IFolderNode nor IFileNode are skipped and report no content.
	/// </summary>
	private void AddChildNode(FolderComparerResult parentNode, CompareNode childNode, bool isSourceMode, out bool hasShownContent) {
		hasShownContent = false;
		// check if the child has been removed
		if (childNode is IFolderNode) {
			FolderComparerResult child = null;
			if (isSourceMode)
				child = new FolderComparerResult(childNode, null, ComparisonState.OnlyInSource);
			else
				child = new FolderComparerResult(null, childNode, ComparisonState.OnlyInTarget);

			foreach (CompareNode node in ((IFolderNode)childNode).Children) {
				bool nestedHasShownContent;
				AddChildNode(child, node, isSourceMode, out nestedHasShownContent);
				hasShownContent |= nestedHasShownContent;
			}

			// The children are built first so it is known whether any file lies below. With
			// IsHideEmptyFolders on, the folder is added only if one does.
			if (!Options.IsHideEmptyFolders || hasShownContent)
				parentNode.Add(child);
		}
		else if (childNode is IFileNode) {
			hasShownContent = true;
			if (isSourceMode)
				parentNode.Add(new FolderComparerResult(childNode, null, ComparisonState.OnlyInSource));
			else
				parentNode.Add(new FolderComparerResult(null, childNode, ComparisonState.OnlyInTarget));
		}
	}

	/// <summary>
	/// Returns the first node for which == with nodeToFind holds, or null when none does.
	/// </summary>
	private CompareNode FindNodeInCollection(List<CompareNode> nodes, CompareNode nodeToFind) {
		foreach (CompareNode node in nodes) {
			if (node == nodeToFind)
				return node;
		}

		return null;
	}

	/// <summary>
	/// Sets the state of a result and, depth-first, of its descendants. The per-node event for each
	/// is raised after its own state is set, so children report before their parent.
	/// </summary>
	private void CompareContent(FolderComparerResult resultNode, bool needCompareContent) {
		// check if node is element that has been removed
		if (resultNode.SourceNode != null && resultNode.TargetNode == null) {
			resultNode.State = ComparisonState.OnlyInSource;
		}
		if (resultNode.SourceNode == null && resultNode.TargetNode != null) {
			resultNode.State = ComparisonState.OnlyInTarget;
		}

		// One-sided nodes stop here: their state is fixed and their children are not visited or
		// reported.
		if (resultNode.State == ComparisonState.OnlyInSource || resultNode.State == ComparisonState.OnlyInTarget) {
			FireShowNodeCompletedEvent(resultNode);
			return;
		}

		if (resultNode.IsFolder) {
			// trying to set compare state by contains
			ComparisonState stateByContains = ComparisonState.Unknown;
			bool containsDifferent = false;
			bool hasChildren = false;

			// The folder takes its children's state when all of them end with the same one. Any
			// difference sets containsDifferent and makes the folder Modified. Example: Identical,
			// Identical, OnlyInSource gives Modified.
			foreach (FolderComparerResult child in resultNode) {
				CompareContent(child, needCompareContent);
				hasChildren = true;

				if (!containsDifferent && stateByContains != ComparisonState.Unknown) {
					if (stateByContains != child.State)
						containsDifferent = true;
				}

				stateByContains = child.State;
			}

			// A folder pair with no child results, for example because all were hidden by
			// IsHideEmptyFolders, falls back to HasContent on each side. Content only in the
			// target gives OnlyInTarget, only in the source gives OnlyInSource, and otherwise
			// Identical.
			if (!hasChildren && !containsDifferent && stateByContains == ComparisonState.Unknown) {
				bool sourceFolderIsEmpty = !_sourceNodeProvider.HasContent(resultNode.SourceNode);
				bool targetFolderIsEmpty = !_targetNodeProvider.HasContent(resultNode.TargetNode);

				if (sourceFolderIsEmpty && !targetFolderIsEmpty)
					stateByContains = ComparisonState.OnlyInTarget;
				else if (!sourceFolderIsEmpty && targetFolderIsEmpty)
					stateByContains = ComparisonState.OnlyInSource;
				else
					stateByContains = ComparisonState.Identical;
			}

			// Children all OnlyInSource while the target side still has content gives Modified
			// rather than OnlyInSource; the same holds with the sides swapped.
			if ((stateByContains == ComparisonState.OnlyInSource && _targetNodeProvider.HasContent(resultNode.TargetNode))
				|| (stateByContains == ComparisonState.OnlyInTarget && _sourceNodeProvider.HasContent(resultNode.SourceNode))) {

				// we do not know for sure - there can be deletions, or additions, or both.
				resultNode.State = ComparisonState.Modified;
			}
			else
				resultNode.State = containsDifferent ? ComparisonState.Modified : stateByContains;
		}
		else {
			// For file pairs, needCompareContent false keeps an existing state and re-checks only
			// Unknown ones.
			if (needCompareContent || resultNode.State == ComparisonState.Unknown)
				resultNode.State = CheckNodesState(resultNode.SourceNode, resultNode.TargetNode);
		}
		FireShowNodeCompletedEvent(resultNode);
	}

	/// <summary>
	/// Checks run cheapest first: length, then modified date, then content, and any Unknown stops
	/// with Unknown. Content is read when length or date differs, or when both match and
	/// CompareContentIfSizesAndDatesEqual is on. The content result then decides, so a pair
	/// differing in size can still come out Identical under text rules that ignore spaces or case.
	/// When both match and the option is off, the pair is Identical without reading either file.
	/// </summary>
	private ComparisonState CheckNodesState(CompareNode source, CompareNode target) {
		if (source == null)
			throw new ArgumentNullException("source");
		if (target == null)
			throw new ArgumentNullException("target");

		ComparisonState sizeState = CheckNodesLength(source, target);

		if (sizeState == ComparisonState.Unknown)
			return ComparisonState.Unknown;

		ComparisonState dateState = CheckNodesModifyDate(source, target);

		if (dateState == ComparisonState.Unknown)
			return ComparisonState.Unknown;

		bool isIdentical = sizeState == ComparisonState.Identical && dateState == ComparisonState.Identical;

		if (!isIdentical || Options.CompareContentIfSizesAndDatesEqual) {
			ComparisonState contentState = CheckNodesContent(source, target);

			if (contentState == ComparisonState.Unknown)
				return ComparisonState.Unknown;

			isIdentical = contentState == ComparisonState.Identical;
		}

		if (!isIdentical)
			return ComparisonState.Modified;

		return ComparisonState.Identical;
	}

	/// <summary>
	/// CheckFileNodeLength returning false on either side yields Unknown before any Length is read.
	/// </summary>
	private ComparisonState CheckNodesLength(CompareNode source, CompareNode target) {
		if (!((INodeInfoProvider)_sourceNodeProvider).CheckFileNodeLength(source as IFileNode))
			return ComparisonState.Unknown;

		if (!((INodeInfoProvider)_targetNodeProvider).CheckFileNodeLength(target as IFileNode))
			return ComparisonState.Unknown;

		if (((IFileNode)source).Length != ((IFileNode)target).Length)
			return ComparisonState.Modified;

		return ComparisonState.Identical;
	}

	private ComparisonState CheckNodesModifyDate(CompareNode source, CompareNode target) {
		if (!((INodeInfoProvider)_sourceNodeProvider).CheckNodeModifiedDate(source))
			return ComparisonState.Unknown;

		if (!((INodeInfoProvider)_targetNodeProvider).CheckNodeModifiedDate(target))
			return ComparisonState.Unknown;

		// The difference is truncated to whole seconds before testing > 2, so 2.9 s counts as
		// Identical and 3.0 s as Modified.
		if ((int)Math.Abs(source.ModifiedDate.Subtract(target.ModifiedDate).TotalSeconds) > 2)
			return ComparisonState.Modified;

		return ComparisonState.Identical;
	}

	/// <summary>
	/// The encoding probe may advance the stream, so it is rewound to 0 first. With bom 0 the
	/// probed encoding is forced; otherwise StreamReader picks the encoding from the byte order
	/// mark itself.
	/// </summary>
	private StreamReader GetStreamReader(Stream stream) {
		int bom;
		Encoding encoding;
		EncodingHelper.GetEncoding(stream, out encoding, out bom);
		stream.Position = 0;
		if (bom == 0)
			return new StreamReader(stream, encoding);
		return new StreamReader(stream);
	}

	/// <summary>
	/// Produces the next line normalised by the text options: whitespace is dropped when ignoring
	/// spaces, text is lower-cased invariantly when ignoring case, and whitespace-only lines are
	/// skipped when ignoring line breaks. Returns true with line null at end of stream. Returns
	/// false when reading throws or a line has two or more non-whitespace control characters, which
	/// marks the file as not text. Tabs count as whitespace, not control characters.
	/// </summary>
	private bool TryReadLine(StreamReader reader, out string line) {
		bool compareTextIgnoreSpaces = Options.CompareContentRulesBasedIgnoreSpaces;
		bool compareTextIgnoreLineBreaks = Options.CompareContentRulesBasedIgnoreLineBreaks;
		bool compareTextIgnoreCase = Options.CompareContentRulesBasedIgnoreCase;

		line = null;
		StringBuilder sb = new StringBuilder();
		while (!reader.EndOfStream) {
			string rawLine;
			try {
				rawLine = reader.ReadLine();
			}
			catch {
				return false;
			}
			int spaces = 0, ctrlChars = 0;
			for (int i = 0; i < rawLine.Length; i++) {
				char c = rawLine[i];
				if (Char.IsWhiteSpace(c)) {
					spaces++;
					if (compareTextIgnoreSpaces) {
						continue;
					}
				}
				else if (c < (char)' ') {
					ctrlChars++;
					if (ctrlChars > 1) {
						return false;
					}
				}
				if (compareTextIgnoreCase) {
					sb.Append(Char.ToLowerInvariant(c));
				}
				else {
					sb.Append(c);
				}
			}
			// spaces >= rawLine.Length holds only for an empty or all-whitespace line.
			if (compareTextIgnoreLineBreaks && spaces >= rawLine.Length) {
				continue;
			}
			line = sb.ToString();
			return true;
		}
		return true;
	}

	/// <summary>
	/// Lines are compared pairwise until a null line ends the loop. One side ending first pits null
	/// against a string, which gives Modified. Unknown from either reader is passed up, and
	/// CheckNodesContent then compares bytes instead.
	/// </summary>
	private ComparisonState CompareTextContent(Stream sourceStream, Stream targetStream) {
		StreamReader sourceReader = GetStreamReader(sourceStream);
		StreamReader targetReader = GetStreamReader(targetStream);

		string sourceLine;
		string targetLine;
		do {
			if (!TryReadLine(sourceReader, out sourceLine)) {
				return ComparisonState.Unknown;
			}
			if (!TryReadLine(targetReader, out targetLine)) {
				return ComparisonState.Unknown;
			}
			if (sourceLine != targetLine) {
				return ComparisonState.Modified;
			}
		} while (sourceLine != null && targetLine != null);
		return ComparisonState.Identical;
	}

	/// <summary>
	/// Text mode tries CompareTextContent first and falls back to StreamCompareHelper on Unknown.
	/// Both streams are rewound before that fallback because the readers consumed them. Binary mode
	/// goes straight to the byte comparison. A null stream, UnauthorizedAccessException,
	/// IOException or OperationCanceledException gives Unknown.
	/// </summary>
	private ComparisonState CheckNodesContent(CompareNode source, CompareNode target) {
		bool isBinaryCompare = Options.CompareContentMode == CompareContentMode.Binary;
		try {
			using (Stream sourceStream = _sourceNodeProvider.OpenRead(NodePath.FromNode(source))) {
				using (Stream targetStream = _targetNodeProvider.OpenRead(NodePath.FromNode(target))) {
					if (sourceStream != null && targetStream != null) {
						if (!isBinaryCompare) {
							var state = CompareTextContent(sourceStream, targetStream);
							if (state != ComparisonState.Unknown) {
								return state;
							}
							sourceStream.Position = 0;
							targetStream.Position = 0;
						}
						if (StreamCompareHelper.Compare(sourceStream, targetStream)) {
							return ComparisonState.Identical;
						}
						else {
							return ComparisonState.Modified;
						}
					}
				}
			}
		}
		catch (UnauthorizedAccessException) {
		}
		catch (IOException) {
		}
		catch (OperationCanceledException) {
		}
		return ComparisonState.Unknown;
	}

	/// <summary>
	/// Handlers run synchronously on the thread running CompareContent.
	/// </summary>
	private void FireShowNodeCompletedEvent(FolderComparerResult node) {
		if (CompareNodeCompletedEvent != null)
			CompareNodeCompletedEvent.Invoke(this, new FCCompareNodeCompletedEventArgs(node));
	}

	private void OnCompareCompleted(FolderComparerResult node) {
		if (CompareCompletedEvent != null)
			CompareCompletedEvent.Invoke(this, new FCCompareCompletedEventArgs(node));
	}

	private void OnRefreshTreeCompleted(FolderComparerResult node) {
		if (RefreshTreeCompletedEvent != null)
			RefreshTreeCompletedEvent.Invoke(this, new FCRefreshTreeCompletedEventArgs(node));
	}

	/// <summary>
	/// The events are private, so handlers attach and detach only through these methods.
	/// </summary>
	public void AddNodeCompletedHandler(EventHandler<FCCompareNodeCompletedEventArgs> handler) {
		CompareNodeCompletedEvent += handler;
	}

	public void RemoveNodeCompletedHandler(EventHandler<FCCompareNodeCompletedEventArgs> handler) {
		CompareNodeCompletedEvent -= handler;
	}

	public void AddCompareCompletedHandler(EventHandler<FCCompareCompletedEventArgs> handler) {
		CompareCompletedEvent += handler;
	}

	public void RemoveCompareCompletedHandler(EventHandler<FCCompareCompletedEventArgs> handler) {
		CompareCompletedEvent -= handler;
	}

	public void AddRefreshTreeCompletedHandler(EventHandler<FCRefreshTreeCompletedEventArgs> handler) {
		RefreshTreeCompletedEvent += handler;
	}

	public void RemoveRefreshTreeCompletedHandler(EventHandler<FCRefreshTreeCompletedEventArgs> handler) {
		RefreshTreeCompletedEvent -= handler;
	}
}
