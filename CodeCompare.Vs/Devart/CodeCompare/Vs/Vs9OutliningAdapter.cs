/*
 * Lists the hidden (outlining) regions of a text buffer through the hidden-text session COM
 * interface. GetCollapsableRegions builds a span from the first line to the last and enumerates
 * all hidden regions in it. It rebuilds its cached list of Vs9CollapsableRegion wrappers when the
 * base class cache flag is clear or the region count differs from the cached list's count. This
 * adapter subscribes to no events, so the count check is what notices added or removed regions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using Devart.Common;
using Devart.Shell;
using TextSpan = Microsoft.VisualStudio.TextManager.Interop.TextSpan;

namespace Devart.CodeCompare.Vs
{
    class Vs9OutliningAdapter : VsOutliningAdapter
    {
        readonly IVsHiddenTextSession hiddenTextSession;
        ReadOnlyCollection<ICollapsableRegion> collapsableRegions;

        public Vs9OutliningAdapter(IVsTextLines textBuffer, IVsHiddenTextSession hiddenTextSession)
            : base(textBuffer)
        {
            this.hiddenTextSession = hiddenTextSession;
        }

        public override bool IsShared
        {
            get { return true; }
        }

        public override IList<ICollapsableRegion> GetCollapsableRegions()
        {
            TextSpan[] span = new TextSpan[1];
            span[0].iStartIndex = 0;
            span[0].iStartLine = 0;
            GetLastLineIndex(out span[0].iEndLine, out span[0].iEndIndex);

            IVsEnumHiddenRegions vsEnumHiddenRegions;
            ErrorHandler.ThrowOnFailure(hiddenTextSession.EnumHiddenRegions((uint)FIND_HIDDEN_REGION_FLAGS.FHR_ALL_REGIONS, IntPtr.Zero, span, out vsEnumHiddenRegions));

            try
            {
                uint fetched;
                // Only the count is compared: if regions were replaced by the same number of
                // others, the cached list is returned unless ResetCache was called.
                uint prevRegionsCount = (uint)(collapsableRegions == null ? 0 : collapsableRegions.Count);
                uint regionCount;
                vsEnumHiddenRegions.GetCount(out regionCount);
                if (!HiddenRegionsCached || regionCount != prevRegionsCount)
                {
                    CacheHiddenRegions();
                    IVsHiddenRegion[] regions = new IVsHiddenRegion[1];
                    List<ICollapsableRegion> list = new List<ICollapsableRegion>((int)regionCount);
                    // Fetches one region per call until the enumerator stops returning S_OK or
                    // returns nothing.
                    while (vsEnumHiddenRegions.Next(1, regions, out fetched) == VSConstants.S_OK && fetched == 1)
                        list.Add(new Vs9CollapsableRegion(regions[0]));
                    collapsableRegions = new ReadOnlyCollection<ICollapsableRegion>(list);
                }
            }
            finally
            {
                // Releases the COM enumerator on every path, including when GetCount or Next
                // throws.
                if (Marshal.IsComObject(vsEnumHiddenRegions))
                    Marshal.ReleaseComObject(vsEnumHiddenRegions);
            }

            return collapsableRegions;
        }

        /// <summary>
        /// Logs the failure before rethrowing, so an error from the text lines still reaches the
        /// caller of GetCollapsableRegions.
        /// </summary>
        void GetLastLineIndex(out int line, out int index)
        {
            try
            {
                ErrorHandler.ThrowOnFailure(TextLines.GetLastLineIndex(out line, out index));
            }
            catch (Exception ex)
            {
                Tracer.WriteError(ex);
                throw;
            }
        }
    }
}
