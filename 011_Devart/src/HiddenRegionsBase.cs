/*
 * Base class for sources of hidden regions. It holds the text buffer, a loaded flag that derived
 * classes check to decide whether to reload regions, and a change event. Listeners are added and
 * removed with a lock-free compare-and-swap loop on the delegate field, and RaiseChanged calls
 * them with this object as the sender.
 */
using System.Collections.Generic;
using Microsoft.VisualStudio.TextManager.Interop;
using System.Threading;
using System;
using Devart.Shell;

internal abstract class HiddenRegionsBase
{
  private readonly IVsTextLines textLines;
  /// <summary>
  /// Set after a derived class has loaded its regions; clearing it makes the next load refresh
  /// them.
  /// </summary>
  private bool DataLoadedInManager;
  private EventHandler eventHandlerInlining;

  public abstract bool Attach();
  public abstract IList<ICollapsableRegion> GetHiddenRegions();

  public HiddenRegionsBase(IVsTextLines buffer)
  {
    textLines = buffer;
  }

  public void AddChangeListener(EventHandler valueSetter)
  {
    EventHandler werterWechsel;
    EventHandler probablyInlining1;
    do
    {
      // Repeats until no other thread has replaced the delegate between the read and the swap, so
      // concurrent adds and removes are not lost.
      werterWechsel = eventHandlerInlining;
      EventHandler initialValue = (EventHandler)Delegate.Combine(werterWechsel, valueSetter);
      probablyInlining1 = Interlocked.CompareExchange(ref eventHandlerInlining, initialValue, werterWechsel);
    }
    while (probablyInlining1 != werterWechsel);
  }

  public void RemoveChangeListener(EventHandler valueSetter)
  {
    EventHandler werterWechsel;
    EventHandler probablyInlining1;
    do
    {
      werterWechsel = eventHandlerInlining;
      EventHandler dtiroveplased = (EventHandler)Delegate.Remove(werterWechsel, valueSetter);
      probablyInlining1 = Interlocked.CompareExchange(ref eventHandlerInlining, dtiroveplased, werterWechsel);
    }
    while (probablyInlining1 != werterWechsel);
  }

  internal IVsTextLines GetTextLines()
  {
    return textLines;
  }

  protected bool IsFlagSet()
  {
    return this.DataLoadedInManager;
  }

  /// <summary>
  /// Public, so callers can make a GetHiddenRegions implementation reload on its next call.
  /// </summary>
  public void ClearFlag()
  {
    this.DataLoadedInManager = false;
  }

  protected void SetFlag()
  {
    this.DataLoadedInManager = true;
  }

  protected void RaiseChanged()
  {
    if (this.eventHandlerInlining != null)
      this.eventHandlerInlining((object)this, EventArgs.Empty);
  }
}
