/*
 * Common base for the outlining adapters. It holds the text buffer and a cache flag that derived
 * classes set after building their region list. ResetCache clears the flag to force a rebuild.
 * Derived classes raise Changed through OnChanged when the regions themselves change.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.TextManager.Interop;
using Devart.Shell;

namespace Devart.CodeCompare.Vs
{
    abstract class VsOutliningAdapter
    {
        readonly IVsTextLines textLines;
        bool hiddenRegionsCached;

        public VsOutliningAdapter(IVsTextLines textLines)
        {
            this.textLines = textLines;
        }

        public event EventHandler Changed;

        public abstract bool IsShared { get; }

        internal IVsTextLines TextLines
        {
            get { return textLines; }
        }

        protected bool HiddenRegionsCached
        {
            get { return hiddenRegionsCached; }
        }

        /// <summary>
        /// Public, so code outside the adapter can also force the next GetCollapsableRegions call
        /// to rebuild.
        /// </summary>
        public void ResetCache()
        {
            hiddenRegionsCached = false;
        }

        protected void CacheHiddenRegions()
        {
            hiddenRegionsCached = true;
        }

        public abstract IList<ICollapsableRegion> GetCollapsableRegions();

        protected void OnChanged()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }
    }
}
