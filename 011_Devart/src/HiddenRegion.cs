using System;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Outlining;
using Microsoft.VisualStudio.TextManager.Interop;

using Devart.CodeCompare.Vs;
using Devart.Common;
using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.TextCompare;

/// <summary>
/// Wraps an IVsHiddenRegion, capturing its span and collapsed state at construction. Later state
/// changes made outside this object are not seen here.
/// </summary>
internal sealed class HiddenRegion : ICollapsableRegion
{
  #region Fields

  private readonly IVsHiddenRegion m_region;
  private readonly Devart.Shell.TextSpan m_span;
  private bool m_isCollapsed;
  #endregion

  #region Constructors

  public HiddenRegion(IVsHiddenRegion region)
  {
    m_region = region;

    // store span on creation to be able to uniquely identify region in the file
    Microsoft.VisualStudio.TextManager.Interop.TextSpan[] span = new Microsoft.VisualStudio.TextManager.Interop.TextSpan[1];
    ErrorHandler.ThrowOnFailure(region.GetSpan(span));
    Microsoft.VisualStudio.TextManager.Interop.TextSpan textSpan = span[0];
    // The argument order is start index, start line, end index, end line.
    m_span = new Devart.Shell.TextSpan(textSpan.iStartIndex, textSpan.iStartLine, textSpan.iEndIndex, textSpan.iEndLine);

    // get region state
    uint state = 0;
    ErrorHandler.ThrowOnFailure(region.GetState(out state));
    // The default state counts as collapsed. Any other state, including expanded, reads as not
    // collapsed.
    m_isCollapsed = state == (uint)HIDDEN_REGION_STATE.hrsDefault;
  }
  #endregion
  #region Properties

  #region Span

  /// <summary>
  /// Returns collapsable region range in a file.
  /// It doesn't change during region lifetime, so we can use it to uniquely identify region.
  /// </summary>
  public Devart.Shell.TextSpan Span
  {
    get { return m_span; }
  }
  #endregion

  #region IsCollapsed

  /// <summary>
  /// The region state. True if region is collaped, false otherwise.
  /// Note: Changes to this property are reflected to VS state.
  /// </summary>
  public bool IsCollapsed
  {
    get
    {
      return m_isCollapsed;
    }

    set
    {
      // VS is called only when the state actually changes. The cached flag is updated after the
      // call, whose result is not checked.
      if (value != m_isCollapsed)
      {
        m_region.SetState((uint)(value ? HIDDEN_REGION_STATE.hrsDefault : HIDDEN_REGION_STATE.hrsExpanded), (uint)CHANGE_HIDDEN_REGION_FLAGS.chrDefault);
        m_isCollapsed = value;
      }
    }
  }

  #endregion

  #endregion

}
