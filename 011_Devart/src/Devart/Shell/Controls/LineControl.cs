/*
 * A label drawn as a sunken 3D line for use as a separator: every bounds change is clamped to two
 * pixels thick, in width when Vertical is set and in height otherwise.
 */
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Devart.Shell.Controls
{
  public class LineControl : Label
  {
    public LineControl()
    {
      BorderStyle = BorderStyle.Fixed3D;
      FlatStyle = FlatStyle.System;
      TabStop = false;
    }

    private bool vertical;

    public bool Vertical
    {
      get { return vertical; }
      set { vertical = value; }
    }

    protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
    {
      if (Vertical)
        base.SetBoundsCore(x, y, 2, height, specified);
      else
        base.SetBoundsCore(x, y, width, 2, specified);
    }
  }
}
