/*
 * Shows a label with a sunken 3D border as a separator line that is 2 pixels thick: horizontal by
 * default, or vertical when Vertical is set.
 */
using System.Windows.Forms;

namespace Devart.Shell.Controls
{
  public class LineControl : System.Windows.Forms.Label
  {
    private bool vertical = false;

    public LineControl()
    {
      this.BorderStyle = BorderStyle.Fixed3D;
      this.FlatStyle = FlatStyle.System;
      this.TabStop = false;
    }

    /// <summary>
    /// Changing the value does not resize the control until its bounds are set again.
    /// </summary>
    public bool Vertical
    {
      get { return vertical; }
      set
      {
        vertical = value;
      }
    }

    /// <summary>
    /// Fixes the thickness to 2 pixels whatever size is requested; for example, a horizontal
    /// request of 200×30 becomes 200×2.
    /// </summary>
    protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
    {
      if (vertical)
        base.SetBoundsCore(x, y, 2, height, specified);
      else
        base.SetBoundsCore(x, y, width, 2, specified);
    }
  }
}
