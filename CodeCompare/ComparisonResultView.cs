/*
 * Wraps a FolderComparerResult with a swap flag and exposes its sides as left and right.
 * Unswapped, left is the target node and right is the source; swapped, they flip. GetDisplayNode
 * returns left, or right when left is null.
 */
using Devart.FolderCompare;

internal sealed class ComparisonResultView {
	private FolderComparerResult _resultNode;
	private bool _isSwapped;

	public ComparisonResultView(FolderComparerResult resultNode, bool isSwapped) {
		_resultNode = resultNode;
		_isSwapped = isSwapped;
	}

	public FolderComparerResult GetResult() {
		return _resultNode;
	}

	public CompareNode GetLeftNode() {
		if (IsSwapped())
			return GetResult().SourceNode;
		else
			return GetResult().TargetNode;
	}

	public CompareNode GetRightNode() {
		if (IsSwapped())
			return GetResult().TargetNode;
		else
			return GetResult().SourceNode;
	}

	public CompareNode GetDisplayNode() {
		return GetLeftNode() ?? GetRightNode();
	}

	public bool IsSwapped() {
		return _isSwapped;
	}

	public bool IsFolder() {
		return _resultNode.IsFolder;
	}
}
