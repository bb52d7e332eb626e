/*
 * Wraps the editor's outlining manager so the comparison code can list collapsible regions and
 * collapse or expand them by line span. Vs10OutliningAdapter asks the manager for every region
 * across the buffer's current snapshot. It wraps each region in a Vs10CollapsableRegion and keeps
 * the resulting read-only list until a region event clears the base class cache flag. Only a
 * change in the regions themselves raises Changed; collapse and expand just force a rebuild on the
 * next call.
 */
using System;
using System.Collections.ObjectModel;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Outlining;
using Microsoft.VisualStudio.TextManager.Interop;
using Devart.Shell;
using TextSpan = Devart.Shell.TextSpan;

namespace Devart.CodeCompare.Vs
{
    class Vs10CollapsableRegion : ICollapsableRegion
    {
        readonly IOutliningManager outliningManager;
        readonly ICollapsible collapsible;
        readonly TextSpan span;

        public Vs10CollapsableRegion(ITextSnapshot textSnapshot, IOutliningManager outliningManager, ICollapsible collapsible)
        {
            this.outliningManager = outliningManager;
            this.collapsible = collapsible;

            // The span is fixed at construction from the snapshot passed in, so it keeps the line
            // numbers of that moment, not those after later edits.
            int startLine = textSnapshot.GetLineFromPosition((int)collapsible.Extent.GetStartPoint(textSnapshot)).LineNumber;
            ITextSnapshotLine lastSpanSnapshotLine = textSnapshot.GetLineFromPosition((int)collapsible.Extent.GetEndPoint(textSnapshot));
            int endLine = lastSpanSnapshotLine.LineNumber;

            span = new TextSpan(0, startLine, lastSpanSnapshotLine.Length, endLine);
        }

        public TextSpan Span
        {
            get { return span; }
        }

        public bool IsCollapsed
        {
            get
            {
                // An InvalidOperationException from the collapsible is reported as "not collapsed"
                // rather than passed to the caller.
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
                // Nothing is done when the requested state already holds; the comparison reads
                // IsCollapsed through the getter, with its exception handling.
                if (value != IsCollapsed)
                {
                    try
                    {
                        // Expanding only happens when the region object is an ICollapsed;
                        // otherwise the request is dropped, as are InvalidOperationExceptions from
                        // the manager.
                        if (value)
                            outliningManager.TryCollapse(collapsible);
                        else if (collapsible is ICollapsed)
                            outliningManager.Expand((ICollapsed)collapsible);
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }
            }
        }
    }

    class Vs10OutliningAdapter : VsOutliningAdapter
    {
        readonly ITextBuffer textBuffer;
        readonly IOutliningManager outliningManager;
        /// <summary>
        /// The list handed out by GetCollapsableRegions; it is reused only while
        /// HiddenRegionsCached is true.
        /// </summary>
        ReadOnlyCollection<ICollapsableRegion> collapsableRegions;

        public Vs10OutliningAdapter(IVsTextLines textLines, ITextBuffer textBuffer, IOutliningManager outliningManager)
            : base(textLines)
        {
            this.textBuffer = textBuffer;
            this.outliningManager = outliningManager;
            // Each of the three handlers clears the cache, so the next GetCollapsableRegions call
            // rebuilds the list.
            outliningManager.RegionsChanged += RegionsChanged;
            outliningManager.RegionsCollapsed += RegionsCollapsed;
            outliningManager.RegionsExpanded += RegionsExpanded;
        }

        public override bool IsShared
        {
            // Reports false, where the Vs9 adapter reports true.
            get { return false; }
        }

        public override System.Collections.Generic.IList<ICollapsableRegion> GetCollapsableRegions()
        {
            if (!HiddenRegionsCached)
            {
                ITextSnapshot textSnapshot = textBuffer.CurrentSnapshot;

                System.Collections.Generic.List<ICollapsible> collapsables = new System.Collections.Generic.List<ICollapsible>();
                try
                {
                    // CacheHiddenRegions runs only after GetAllRegions succeeds. If that call
                    // throws InvalidOperationException, an empty list is returned and the cache
                    // stays unset, so the next call tries again.
                    collapsables.AddRange(outliningManager.GetAllRegions(new SnapshotSpan(textSnapshot, 0, textSnapshot.Length)));
                    CacheHiddenRegions();
                }
                catch (InvalidOperationException)
                {
                }
                // All wrappers get the snapshot taken above, so their line spans agree with each
                // other.
                System.Collections.Generic.List<ICollapsableRegion> regions = collapsables.ConvertAll<ICollapsableRegion>(collapsible => new Vs10CollapsableRegion(textSnapshot, outliningManager, collapsible));
                collapsableRegions = new ReadOnlyCollection<ICollapsableRegion>(regions);
            }
            return collapsableRegions;
        }

        void RegionsExpanded(object sender, RegionsExpandedEventArgs e)
        {
            ResetCache();
        }

        void RegionsCollapsed(object sender, RegionsCollapsedEventArgs e)
        {
            ResetCache();
        }

        /// <summary>
        /// Only structural changes raise Changed; collapse and expand just invalidate the cache.
        /// </summary>
        void RegionsChanged(object sender, RegionsChangedEventArgs e)
        {
            ResetCache();
            OnChanged();
        }
    }
}
