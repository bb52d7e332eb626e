using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.TextCompare;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// The colours of DiffPalette as the pens and brushes of one drawing API, made on first use
	/// and made again after a colour changes.
	/// </summary>
	public abstract class DiffPalette<TPen, TBrush> : DiffPalette
	{
		private readonly Dictionary<Color, TPen> pens = new Dictionary<Color, TPen>();
		private readonly Dictionary<Color, TBrush> brushes = new Dictionary<Color, TBrush>();

		protected abstract TBrush CreateBrush(Color color);

		protected abstract TPen CreatePen(Color color, int width);

		public TPen BorderPen
		{
			get { return this.GetPen(DefaultColors.LightThemeBlockBorderColor); }
		}

		public TPen ConflictBorderPen
		{
			get { return this.GetPen(this.Conflict); }
		}

		public TPen SelectionLinePen
		{
			get { return this.GetPen(this.Link); }
		}

		public TBrush MovedBlockBrush
		{
			get { return this.GetBrush(this.MovedBlock); }
		}

		/// <summary>
		/// Lines only on the left are removed, only on the right added; similar (Modified) blocks
		/// show only when asked. The active block is highlighted, a merged one lighter.
		/// </summary>
		public TBrush GetBlockBrush(ComparisonState state, bool isActiveBlock, bool isMergedBlock, bool isShowModifiedBlocks)
		{
			Color color = Color.Transparent;
			if (state == ComparisonState.LeftOnly)
				color = this.RemovedLine;
			else if (state == ComparisonState.RightOnly)
				color = this.AddedLine;
			else if (state == ComparisonState.Different || state == ComparisonState.Some)
				color = this.ChangedLine;
			else if (state == ComparisonState.Modified && isShowModifiedBlocks)
				color = this.SimilarLine;
			if (isActiveBlock)
				color = this.SelectedBlock;
			else if (isMergedBlock && color != Color.Transparent)
				color = ControlPaint.Light(color);
			return this.GetBrush(color);
		}

		protected override void OnChanged()
		{
			this.pens.Clear();
			this.brushes.Clear();
			base.OnChanged();
		}

		private TPen GetPen(Color color)
		{
			TPen pen;
			if (!this.pens.TryGetValue(color, out pen))
				this.pens.Add(color, pen = this.CreatePen(color, 1));
			return pen;
		}

		private TBrush GetBrush(Color color)
		{
			TBrush brush;
			if (!this.brushes.TryGetValue(color, out brush))
				this.brushes.Add(color, brush = this.CreateBrush(color));
			return brush;
		}
	}
}
