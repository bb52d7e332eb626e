using System.Drawing;
using Devart.Shell.Compare;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// Draws the diff marks of an editor with GDI+ over the editor's own painting, in the editor's
	/// client coordinates.
	/// </summary>
	public class GdiPlusEditorRenderer : IDiffEditorRenderer
	{
		private readonly Graphics graphics;

		public GdiPlusEditorRenderer(ITextEditor editor, Graphics graphics)
		{
			this.graphics = graphics;
		}

		/// <summary>A block from y1 to y2 (a gap when equal); a changed block is framed.</summary>
		public void DrawBlock(int y1, int y2, ComparisonState state, bool isConflicted, bool isActiveBlock, bool isMergedBlock, bool isShowModifiedBlocks)
		{
			GdiPlusDiffPalette palette = GdiPlusDiffPalette.Instance;
			float width = this.graphics.VisibleClipBounds.Right;
			if (y2 > y1)
				this.graphics.FillRectangle(palette.GetBlockBrush(state, isActiveBlock, isMergedBlock, isShowModifiedBlocks), 0, y1 + 1, width, y2 - y1);
			if (y2 < y1 || (y1 != y2 && state != ComparisonState.Different))
				return;
			Pen border = isConflicted ? palette.ConflictBorderPen : palette.BorderPen;
			this.graphics.DrawLine(border, 0, y1 + 1, width, y1 + 1);
			this.graphics.DrawLine(border, 0, y2 + 1, width, y2 + 1);
		}
	}
}
