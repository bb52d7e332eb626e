namespace Devart.Shell.TextCompare
{
	/// <summary>Draws the diff blocks of an editor.</summary>
	public interface IDiffEditorRenderer
	{
		/// <summary>A block from y1 to y2 in the editor's client coordinates; equal ends draw a line.</summary>
		void DrawBlock(int y1, int y2, ComparisonState state, bool isConflicted, bool isActiveBlock, bool isMergedBlock, bool isShowModifiedBlocks);
	}
}
