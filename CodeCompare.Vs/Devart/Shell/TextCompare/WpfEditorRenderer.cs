/*
 * Paints the diff editor's compare blocks, moved blocks, merge buttons and selection line into a
 * WPF DrawingContext. Colors and pens come from the shared WpfDiffPalette, which turns
 * System.Drawing colors into WPF brushes and pens. Block widths span the canvas, converting its
 * ActualWidth into the device-pixel space the constructor's transform expects. Button icons are
 * decoded once into a static array shared by all renderer instances.
 */
using System.Windows.Controls;
using System.Windows.Media;
using Devart.Shell.Compare;
using System.Windows;
using Devart.Common;
using System.IO;
using MergeButtonState = Devart.FolderCompare.MergeButtonState;

namespace Devart.Shell.TextCompare
{
  // WPF palette.
  public sealed class WpfDiffPalette : DiffPalette<Pen, Brush>
  {
    /// <summary>
    /// Shared singleton, so brushes and pens are created once per palette.
    /// </summary>
    public static readonly WpfDiffPalette Instance = new WpfDiffPalette();

    protected override Brush CreateBrush(System.Drawing.Color color)
    {
      // All four channels, alpha included, are copied, so palette transparency carries over to the
      // WPF brush.
      return new SolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B));
    }

    protected override Pen CreatePen(System.Drawing.Color color, int width)
    {
      // Each pen is given its own new brush built from the same color.
      return new Pen(CreateBrush(color), width);
    }
  }

  internal class WpfEditorRenderer : IDiffEditorRenderer
  {
    /// <summary>
    /// Filled lazily by CheckImages on the first DrawButton call and kept for the process.
    /// </summary>
    private static System.Windows.Media.Imaging.BitmapImage[] images;
    private readonly DrawingContext dc;
    private readonly Canvas renderCanvas;

    public WpfEditorRenderer(Canvas renderCanvas, DrawingContext dc)
    {
      this.renderCanvas = renderCanvas;
      this.dc = dc;
      // Scales device-pixel coordinates down to WPF logical units; drawing widths therefore
      // convert ActualWidth back to device pixels.
      dc.PushTransform(new System.Windows.Media.ScaleTransform(
        VsUI.CodeCompareDpiHelper.DeviceToLogicalScaleX(renderCanvas, 1.0),
        VsUI.CodeCompareDpiHelper.DeviceToLogicalScaleY(renderCanvas, 1.0)));
    }

    /// <summary>
    /// Slices the merge bitmap strip into 24 icons 16 pixels wide, e.g. index 3 covers x 48 to 63.
    /// On failure, images may be left null or partly filled and DrawButton will fail.
    /// </summary>
    static void CheckImages()
    {
      if (images == null)
      {
        try
        {
          Stream strm = EditorRendererUtils.GetMergeBitmapsStream();
          images = new System.Windows.Media.Imaging.BitmapImage[24];
          for (int i = 0; i < images.Length; i++)
          {
            System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();

            bitmapImage.BeginInit();
            // OnLoad makes EndInit decode the image at once, which is why the shared stream can be
            // disposed after the loop.
            bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            // Every slice reads the same stream, each with its own source rectangle.
            bitmapImage.StreamSource = strm;
            bitmapImage.SourceRect = new Int32Rect(i * 16, 0, 16, 16);
            bitmapImage.EndInit();

            images[i] = bitmapImage;
          }
          strm.Dispose();
        }
        catch (System.Exception e)
        {
          Tracer.WriteError(e);
        }
      }
    }

    #region IDiffEditorRenderer Members

    public void DrawBlock(int y1, int y2, ComparisonState state, bool isConflicted, bool isActiveBlock, bool isMergedBlock, bool isShowModifiedBlocks)
    {    
      if (y2 < y1)
        return;
      // Shifts the block down one pixel; an inverted range draws nothing.
      y1++;
      y2++;

      WpfDiffPalette palette = WpfDiffPalette.Instance;

      // Conflicted blocks use a separate border pen whatever their comparison state.
      Pen borderPen = isConflicted ? palette.ConflictBorderPen : palette.BorderPen;
      
      // A zero-height block is drawn as a single border line whatever its state.
      if ((state == ComparisonState.Different) || (y1 == y2))
        dc.DrawLine(borderPen, new System.Windows.Point(0, y1), new System.Windows.Point(VsUI.CodeCompareDpiHelper.LogicalToDeviceScaleX(renderCanvas, renderCanvas.ActualWidth), y1));

      // For example y1 = 10, y2 = 14 becomes 11 and 15: a fill of height 4 at y 11, and for a
      // Different block border lines at 11 and 15.
      if (y1 != y2)
      {
        dc.DrawRectangle(palette.GetBlockBrush(state, isActiveBlock, isMergedBlock, isShowModifiedBlocks), null, new Rect(0, y1, VsUI.CodeCompareDpiHelper.LogicalToDeviceScaleX(renderCanvas, renderCanvas.ActualWidth), y2 - y1));
        if (state == ComparisonState.Different)
          dc.DrawLine(borderPen, new System.Windows.Point(0, y2), new System.Windows.Point(VsUI.CodeCompareDpiHelper.LogicalToDeviceScaleX(renderCanvas, renderCanvas.ActualWidth), y2));
      }
    }

    /// <summary>
    /// Moved blocks get the same one-pixel shift but no border, so a zero-height range draws
    /// nothing.
    /// </summary>
    public void DrawMovedBlock(int y1, int y2)
    {
      if (y2 < y1)
        return;
      y1++;
      y2++;
      if (y1 != y2)
        dc.DrawRectangle(WpfDiffPalette.Instance.MovedBlockBrush, null, new System.Windows.Rect(0, y1, VsUI.CodeCompareDpiHelper.LogicalToDeviceScaleX(renderCanvas, renderCanvas.ActualWidth), y2 - y1));
    }

    public void DrawButton(SyncMode syncMode, MergeButtonState buttonState, bool isSource, int x, int y)
    {
      CheckImages();

      // The slot is picked from the sync mode, button state and side, and the icon is drawn at its
      // own pixel size with its top-left at (x, y).
      System.Windows.Media.Imaging.BitmapImage image = images[EditorRendererUtils.GetMergeBitmapIndex(syncMode, buttonState, isSource)];
      dc.DrawImage(image, new System.Windows.Rect(x, y, image.PixelWidth, image.PixelHeight));
    }

    public void DrawSelectionLine(int x, int y1, int y2)
    {
      // The selection line is drawn at the given coordinates without the one-pixel shift applied
      // to blocks.
      dc.DrawLine(WpfDiffPalette.Instance.SelectionLinePen, new System.Windows.Point(x, y1), new System.Windows.Point(x, y2));
    }
    #endregion
  }
}
