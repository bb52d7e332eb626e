/*
 * Reads the collapsed regions of a text buffer through the shell's hidden text session and returns
 * them as ICollapsableRegion objects. GetHiddenRegions enumerates every hidden region in the whole
 * buffer. It rebuilds its cached list only when the base-class flag has been cleared or the region
 * count has changed; otherwise it returns the earlier read-only list. The COM enumerator is
 * released at the end of each call.
 */
using Devart.CodeCompare.Vs;
using Devart.Shell;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using System.Collections.Generic;
using System;
using Devart.Common;
using System.Runtime.InteropServices;
using TextSpan = Microsoft.VisualStudio.TextManager.Interop.TextSpan;

internal sealed class HiddenRegionProvider : HiddenRegionsBase
{
  private readonly IVsHiddenTextSession hiddenTextSession;
  private ReadOnlyCollection<ICollapsableRegion> outlineRegions;

  public HiddenRegionProvider(IVsTextLines buffer, IVsHiddenTextSession session)
    : base(buffer)
  {
    this.hiddenTextSession = session;
  }

  public override bool Attach()
  {
    return true;
  }

  public override IList<ICollapsableRegion> GetHiddenRegions()
  {
    // it is used IVsEnumHiddenRegions because collapsed regions can be acssesed only through IVsHiddenTextSession
    TextSpan[] span = new TextSpan[1];
    span[0].iStartIndex = 0;
    span[0].iStartLine = 0;
    GetCoordinatesOfLastChar(out span[0].iEndLine, out span[0].iEndIndex);
    IVsEnumHiddenRegions vsEnumHiddenRegions;
    ErrorHandler.ThrowOnFailure(hiddenTextSession.EnumHiddenRegions((uint) FIND_HIDDEN_REGION_FLAGS.FHR_ALL_REGIONS, 0, span, out vsEnumHiddenRegions));
    try
    {
      uint num1 = (uint)(this.outlineRegions != null ? this.outlineRegions.Count : 0);
      uint num2;
      vsEnumHiddenRegions.GetCount(out num2);
      // Rebuild when ClearFlag was called after the last load, or when the count differs; for
      // example, 3 cached regions and 4 reported force a rebuild. If the count is the same and the
      // flag is set, the cache is reused even if the regions themselves changed.
      if (!this.IsFlagSet() || num2 != num1)
      {
        this.SetFlag();
        IVsHiddenRegion[] ppHiddenRegion = new IVsHiddenRegion[1];
        List<ICollapsableRegion> collapsableRegions = new List<ICollapsableRegion>((int)num2);
        uint pceltFetched;
        // Fetches one region at a time and stops on any non-zero HRESULT, such as S_FALSE at the
        // end, or when nothing was fetched.
        while (vsEnumHiddenRegions.Next(1U, ppHiddenRegion, out pceltFetched) == 0 && (int)pceltFetched == 1)
        {
          collapsableRegions.Add(new HiddenRegion(ppHiddenRegion[0]));
        }
        this.outlineRegions = new ReadOnlyCollection<ICollapsableRegion>(collapsableRegions);
      }
    }
    finally
    {
      // Releases the enumerator even if the loop throws; the IsComObject check is there because
      // ReleaseComObject accepts only COM objects.
      if (Marshal.IsComObject(vsEnumHiddenRegions))
      {
        Marshal.ReleaseComObject(vsEnumHiddenRegions);
      }
    }
    return this.outlineRegions;
  }

  private void GetCoordinatesOfLastChar(out int lineIndex, out int charIndex)
  {
    try
    {
      ErrorHandler.ThrowOnFailure(GetTextLines().GetLastLineIndex(out lineIndex, out charIndex));
    }
    catch (Exception ex)
    {
      // Logs the failure and rethrows, so GetHiddenRegions stops instead of enumerating an
      // undefined span.
      Tracer.WriteError(ex);
      throw;
    };
  }
}
