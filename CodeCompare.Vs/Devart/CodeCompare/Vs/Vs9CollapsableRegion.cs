/*
 * Wraps a legacy IVsHiddenRegion as an ICollapsableRegion. The constructor reads the region's span
 * and state once and converts the interop span into the shell TextSpan. The IsCollapsed setter
 * writes to the region only when the requested state differs from the cached flag.
 */
using System;
using Devart.Shell;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using TextSpan = Devart.Shell.TextSpan;

namespace Devart.CodeCompare.Vs
{
  internal class Vs9CollapsableRegion : ICollapsableRegion
  {
    private readonly IVsHiddenRegion hiddenRegion;
    private readonly TextSpan textSpan;
    private bool isCollapsed;

    public Vs9CollapsableRegion(IVsHiddenRegion hiddenRegion)
    {
      this.hiddenRegion = hiddenRegion;
      Microsoft.VisualStudio.TextManager.Interop.TextSpan[] spans = new Microsoft.VisualStudio.TextManager.Interop.TextSpan[1];
      ErrorHandler.ThrowOnFailure(hiddenRegion.GetSpan(spans));
      Microsoft.VisualStudio.TextManager.Interop.TextSpan span = spans[0];
      textSpan = new TextSpan(span.iStartIndex, span.iStartLine, span.iEndIndex, span.iEndLine);
      uint stateFlags = 0;
      ErrorHandler.ThrowOnFailure(hiddenRegion.GetState(out stateFlags));
      // A state of 0 is read as collapsed, and any other flag value counts as expanded.
      isCollapsed = (stateFlags == 0);
    }

    public TextSpan Span
    {
      get { return textSpan; }
    }

    public bool IsCollapsed
    {
      get { return isCollapsed; }
      set
      {
        if (value != isCollapsed)
        {
          // Writes 0 to collapse and 1 to expand, matching how the constructor reads the state.
          hiddenRegion.SetState(value ? 0 : 1u, 0);
          isCollapsed = value;
        }
      }
    }
  }
}
