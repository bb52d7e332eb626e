using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;

/// <summary>
/// Implements split button for VS toolbar with "check" feature.
/// </summary>
internal sealed class ToggleSplitButton : ToolStripSplitButton
{
  private bool check; //< If true then check hilighting will be procced.
  private bool hasCheck; //< if true then button will have check labuility (will be pressed).

  public ToggleSplitButton()
  {
    // Empty
  }

  public bool GetChecked()
  {
    return check;
  }

  public void SetChecked(bool e)
  {
    check = e;
    Invalidate(); // to repaint button
  }

  public bool GetCheckable()
  {
    return hasCheck;
  }

  public void SetCheckable(bool e)
  {
    hasCheck = e;
  }

  /// <summary>
  /// Only a checkable button flips its state, and it flips after the base call, so Click handlers
  /// raised there still read the state from before the click.
  /// </summary>
  protected override void OnButtonClick(System.EventArgs e)
  {
    base.OnButtonClick(e);
    if (hasCheck)
    {
      check = !check;
    }
  }

  protected override void OnPaint(PaintEventArgs e)
  {
    if (check)
    {
      // Stays false when the renderer has no IsInToolStrip property, which selects the drop-down
      // styling below.
      bool inTB = false;

      // Determine if button is on drop down or in toolbar
      PropertyInfo pi = GetType().GetProperty("KnowsParentToolStrip", BindingFlags.Instance | BindingFlags.NonPublic);
      // Both properties are non-public framework members looked up by name; only the second lookup
      // is checked for null.
      ToolStripRenderer tsr = (ToolStripRenderer)pi.GetValue(this, null);
      pi = tsr.GetType().GetProperty("IsInToolStrip", BindingFlags.Instance | BindingFlags.NonPublic);
      if (pi != null)
      {
        inTB = (bool)pi.GetValue(tsr, null);
      }

      // Now draw the button image with special highlighting
      DrawImage(new ToolStripItemImageRenderEventArgs(e.Graphics, this, this.ButtonBounds), inTB);
    }
    // The highlight is painted first so the base paint draws the image and text over it.
    base.OnPaint(e);
  }

  /// <summary>
  /// Custom draw image procedure.
  /// </summary>
  private void DrawImage(ToolStripItemImageRenderEventArgs e, bool inTB)
  {
    ToolStripProfessionalRenderer customRenderer = new ToolStripProfessionalRenderer();
    Rectangle imgRect = e.ImageRectangle;
    Graphics g = e.Graphics;

    if (inTB == false)
    {
      // For buttons on the drop down
      Color backgroundColor = e.Item.Selected ? customRenderer.ColorTable.CheckSelectedBackground : Color.Transparent;
      backgroundColor = e.Item.Pressed ? customRenderer.ColorTable.CheckPressedBackground : backgroundColor;

      using (Brush bga = new SolidBrush(backgroundColor))
      {
        g.FillRectangle(bga, imgRect);
      }

      using (Pen p = new Pen(customRenderer.ColorTable.ButtonSelectedBorder))
      {
        // Height - 1 keeps the bottom border line inside the image rectangle.
        g.DrawRectangle(p, imgRect.X, imgRect.Y, imgRect.Width, imgRect.Height - 1);
      }
    }
    else
    {
      // For buttons on the toolstrip (or the overflow)
      if (e.Item.Pressed == true)
      {
        // A zero-size image rectangle gets no fill, but the border below is still drawn.
        if (imgRect.Width != 0 && imgRect.Height != 0)
        {
          using (Brush bga = new SolidBrush(customRenderer.ColorTable.ButtonPressedHighlight))
          {
            g.FillRectangle(bga, imgRect);
          }
        }
      }
      else
      {
        if (imgRect.Width != 0 && imgRect.Height != 0)
        {
          using (Brush bga = new SolidBrush(customRenderer.ColorTable.ButtonSelectedHighlight))
          {
            g.FillRectangle(bga, imgRect);
          }
        }
      }
      // Uses the full Height, so this border ends one pixel lower than the drop-down border.
      g.DrawRectangle(SystemPens.Highlight, imgRect.X, imgRect.Y, imgRect.Width, imgRect.Height);
    }
  }
}
