/*
 * Supplies the outlining regions of one text buffer as ICollapsableRegion wrappers and caches the
 * list between calls. GetHiddenRegions reads every region of the buffer's current snapshot from
 * the outlining manager and wraps each in an OutliningRegion, and the base-class flag marks the
 * cache as valid. The manager's change, collapse and expand events clear that flag so the next
 * call rebuilds the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Outlining;

using Devart.CodeCompare.Vs;
using Devart.Shell;

internal sealed class OutliningRegionProvider : HiddenRegionsBase
{
  #region Fields

  private readonly ITextBuffer m_textBuffer;
  private readonly IOutliningManager m_outliningManager;
  private ReadOnlyCollection<Devart.Shell.ICollapsableRegion> m_regions;

  #endregion

  #region Constructors
  public OutliningRegionProvider(IVsTextLines textLines, ITextBuffer textBuffer, IOutliningManager outliningManager)
    : base(textLines)
  {
    this.m_textBuffer = textBuffer;
    this.m_outliningManager = outliningManager;

    // Only a change in the region set notifies listeners; the collapse and expand handlers below
    // only invalidate the cache.
    outliningManager.RegionsChanged += new EventHandler<RegionsChangedEventArgs>(
      delegate(
        object sender, RegionsChangedEventArgs e)
        {
          // clear cached regions
          ClearFlag();
          // notify listeners
          RaiseChanged();
        });

    outliningManager.RegionsCollapsed += new EventHandler<RegionsCollapsedEventArgs>(
      delegate(
        object sender, RegionsCollapsedEventArgs e)
        {
          // clear cached regions
          ClearFlag();
        });

    outliningManager.RegionsExpanded += new EventHandler<RegionsExpandedEventArgs>(
      delegate(
        object sender, RegionsExpandedEventArgs e)
        {
          // clear cached regions
          ClearFlag();
        });
  }
  #endregion

  #region UsesHiddenTextSession

  public override bool UsesHiddenTextSession
  {
    get { return false; }
  }
  #endregion

  #region GetHiddenRegions

  public override IList<Devart.Shell.ICollapsableRegion> GetHiddenRegions()
  {

    // A valid cache returns the same collection instance as the previous call.
    if (IsFlagSet())
      return m_regions;

    var currentSnapshot = this.m_textBuffer.CurrentSnapshot;
    List<ICollapsible> collapsables = new List<ICollapsible>();
    try
    {
      // The span runs from offset 0 to the snapshot length, so it covers the whole buffer.
      collapsables.AddRange(m_outliningManager.GetAllRegions(new SnapshotSpan(currentSnapshot, 0, currentSnapshot.Length)));
      // The flag is set only after a successful fetch. If GetAllRegions throws, an empty list is
      // returned and cached, but the flag stays clear, so the next call tries again.
      SetFlag();
    } // handle this state just in case. Ignore particular event and proceed.
    catch (InvalidOperationException)
    {
    }

    List<ICollapsableRegion> regions = collapsables.ConvertAll<ICollapsableRegion>(delegate(ICollapsible collapsable)
    {
      // Each wrapper gets the snapshot its region was read from.
      return new OutliningRegion(currentSnapshot, m_outliningManager, collapsable);
    });
    m_regions = new ReadOnlyCollection<ICollapsableRegion>(regions);
    return m_regions;
  }
  #endregion
}
