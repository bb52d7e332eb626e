/*
 * Wraps an editor outlining region as an ICollapsableRegion, with a line-based span and a collapse
 * state that is passed through to the outlining manager. The span is fixed when the object is
 * built from the given snapshot. A state read that throws InvalidOperationException reports the
 * region as expanded, and a state change that throws it is ignored.
 */
using System;
using Devart.Shell;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Outlining;

internal sealed class OutliningRegion : ICollapsableRegion
{
  private readonly IOutliningManager outliningManager;
  private readonly ICollapsible collapsible;
  private readonly TextSpan span;

  public OutliningRegion(ITextSnapshot snapshot, IOutliningManager outliningManager, ICollapsible collapsible)
  {
    this.outliningManager = outliningManager;
    this.collapsible = collapsible;
    var startLine = snapshot.GetLineFromPosition(collapsible.Extent.GetStartPoint(snapshot));
    var endLine = snapshot.GetLineFromPosition(collapsible.Extent.GetEndPoint(snapshot));
    this.span = new TextSpan(0, startLine.LineNumber, endLine.Length, endLine.LineNumber);
  }

  public TextSpan Span
  {
    get { return span; }
  }

  public bool IsCollapsed
  {
    get
    {
      try
      {
        return collapsible.IsCollapsed;
      }
      catch (InvalidOperationException)
      {
        return false;
      }
    }
    set
    {
      // Does nothing when the region is already in the requested state.
      if (value != this.IsCollapsed)
      {
        try
        {
          if (value)
            outliningManager.TryCollapse(collapsible);
          else if (collapsible is ICollapsed)
            outliningManager.Expand((ICollapsed)collapsible);
        }
        catch(InvalidOperationException)
        {}
      }
    }
  }
}
