/*
 * Keeps one hidden-text observer per text buffer and passes outlining changes on to every editor
 * attached to it. RequestObserver creates or reuses an observer through two static maps. It picks
 * a VS 2010 outlining manager when the view has a WPF counterpart and a hidden text session
 * otherwise; ReleaseObserver detaches the editor again. Only the first subscriber's text and
 * scroll events are handled, and a change in its vertical scroll maximum raises before/after
 * notifications to all subscribers. Adapter Changed events restart a one-second timer, and the
 * scan is reported complete only when that timer fires.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Outlining;
using Devart.Common;
using Devart.Shell;

using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio;

namespace Devart.CodeCompare.Vs
{
  /// <summary>Accumulates hidden text information for a single document.</summary>
  /// <remarks>Methods in this class must be called from the UI thread.</remarks>
  internal class VsHiddenTextObserver
  {
    private static readonly Dictionary<IVsTextLines, VsHiddenTextObserver> htObserverByBuffer = new Dictionary<IVsTextLines, VsHiddenTextObserver>();
    private static readonly Dictionary<VsEditorAdapter, VsHiddenTextObserver> htObserverByEditor = new Dictionary<VsEditorAdapter, VsHiddenTextObserver>();

    private readonly IVsTextLines textBuffer;
    private readonly VsOutliningAdapter outliningAdapter;
    private readonly List<VsEditorAdapter> subscribers = new List<VsEditorAdapter>();
    private Timer scanCompleteTimer;
    /// <summary>
    /// Starts at 0, so the first check that sees a non-zero maximum always triggers notifications.
    /// </summary>
    private int lastScrollMaximum;

    private VsHiddenTextObserver(IVsTextLines textBuffer, VsOutliningAdapter outliningAdapter)
    {
      this.textBuffer = textBuffer;
      this.outliningAdapter = outliningAdapter;
    }

    public bool IsScanCompleted
    {
      get { return scanCompleteTimer == null; }
    }

    private bool HasSubscribers
    {
      get { return subscribers.Count > 0; }
    }

    public static VsHiddenTextObserver RequestObserver(VsEditorAdapter editorAdapter)
    {
      try
      {
        IVsTextLines textBuffer = editorAdapter.DocData;

        VsHiddenTextObserver observer;
        // Only observers with shared adapters are stored here, so a buffer with a non-shared
        // adapter gets a new observer on each request.
        if (!htObserverByBuffer.TryGetValue(textBuffer, out observer))
        {
          VsOutliningAdapter outliningAdapter = GetOutliningAdapter(editorAdapter);
          if (outliningAdapter == null)
            return null;

          // The map is checked again after the adapter is built, so an observer added for this
          // buffer in the meantime is reused rather than added twice.
          if (!htObserverByBuffer.TryGetValue(textBuffer, out observer))
          {
            observer = new VsHiddenTextObserver(textBuffer, outliningAdapter);
            observer.outliningAdapter.Changed += OutliningAdapterChanged;
            if (outliningAdapter.IsShared)
              htObserverByBuffer.Add(textBuffer, observer); // Save observer only if it's shared
          }
        }

        // Each editor is subscribed at most once; a repeated request returns the observer without
        // subscribing again.
        if (!htObserverByEditor.ContainsKey(editorAdapter))
        {
          htObserverByEditor.Add(editorAdapter, observer);
          observer.AddSubscriber(editorAdapter);
        }

        return observer;
      }
      catch (Exception ex)
      {
        Tracer.WriteError(ex);
        throw;
      }
    }

    public static void ReleaseObserver(VsEditorAdapter editorAdapter)
    {
      try
      {
        VsHiddenTextObserver observer;
        if (!htObserverByEditor.TryGetValue(editorAdapter, out observer))
          return;

        htObserverByEditor.Remove(editorAdapter);

        observer.RemoveSubscriber(editorAdapter);

        // Once the last editor leaves, the static Changed handler is detached and the buffer entry
        // is dropped, so the next request builds a fresh observer.
        if (!observer.HasSubscribers)
        {
          observer.outliningAdapter.Changed -= OutliningAdapterChanged;
          htObserverByBuffer.Remove(observer.textBuffer);
        }
      }
      catch (Exception ex)
      {
        Tracer.WriteError(ex);
        throw;
      }
    }

    /// <summary>
    /// Returns all hidden text sessions for the current document.
    /// </summary>
    public IList<ICollapsableRegion> GetCollapsableRegions()
    {
      try
      {
        // The scroll check runs first so that a changed scroll maximum resets the adapter cache
        // before regions are read; on error an empty list is returned instead of rethrowing.
        if (subscribers.Count > 0)
          CheckScrollInfo(subscribers[0]);
        return outliningAdapter.GetCollapsableRegions();
      }
      catch (Exception ex)
      {
        Tracer.WriteError(ex);
      }
      return new List<ICollapsableRegion>();
    }

    private static VsOutliningAdapter GetOutliningAdapter(VsEditorAdapter editorAdapter)
    {
      VsOutliningAdapter outliningAdapter = null;

      IComponentModel componentModel = editorAdapter.ServiceProvider.GetService(typeof(SComponentModel)) as IComponentModel;
      IVsEditorAdaptersFactoryService adapterService = componentModel.GetService<IVsEditorAdaptersFactoryService>();
      IVsTextView pPrimView;
      editorAdapter.DocView.GetPrimaryView(out pPrimView);
      IWpfTextView wpfTextView = adapterService.GetWpfTextView(pPrimView);
      // A WPF view with an outlining manager selects the VS 2010 adapter; otherwise the hidden
      // text manager is tried.
      if (wpfTextView != null)
      {
        // VS 2010
        IOutliningManager outliningMgr = componentModel.GetService<IOutliningManagerService>().GetOutliningManager(wpfTextView);
        if (outliningMgr != null)
        {
          outliningAdapter = new Vs10OutliningAdapter(editorAdapter.DocData, wpfTextView.TextBuffer, outliningMgr);
          return outliningAdapter;
        }
      }
      // older versions of VS
      IVsHiddenTextManager htManager = editorAdapter.ServiceProvider.GetService(typeof(SVsTextManager)) as IVsHiddenTextManager;
      if (htManager != null)
      {
        IVsTextLines lines = editorAdapter.DocData;

        IVsHiddenTextSession htSession = null;
        // Only S_OK together with a non-null session yields an adapter; otherwise null is
        // returned, and RequestObserver then returns null too.
        if (htManager.GetHiddenTextSession(lines, out htSession) == VSConstants.S_OK && htSession != null)
          outliningAdapter = new Vs9OutliningAdapter(lines, htSession); // VS 2005-2008
      }
      return outliningAdapter;
    }

    private static void OutliningAdapterChanged(object sender, EventArgs e)
    {
      VsOutliningAdapter adapter = sender as VsOutliningAdapter;
      if (adapter != null)
      {
        VsHiddenTextObserver instance;
        // Only observers stored by buffer (shared adapters) are found here; for any other sender
        // the event is ignored.
        htObserverByBuffer.TryGetValue(adapter.TextLines, out instance);
        if (instance != null)
          instance.StartTimer();
      }
    }

    /// <summary>
    /// Called when the complete scan completes and there are no more timer notifications.
    /// </summary>
    private void TimerTick(object sender, EventArgs e)
    {
      // The timer is disposed first so that IsScanCompleted is already true while subscribers
      // handle OnRegionScanCompleted.
      StopTimer();
      OnScanCompleted();
    }

    private void StartTimer()
    {
      // Restarting means stop then start, so each Changed event pushes completion a full 1000 ms
      // later; changes at 0, 0.5 and 1.2 s lead to a tick at about 2.2 s.
      if (scanCompleteTimer == null)
      {
        scanCompleteTimer = new Timer();
        scanCompleteTimer.Interval = 1000;
        scanCompleteTimer.Tick += TimerTick;
      }
      else
        scanCompleteTimer.Stop();

      try
      {
        // If Start throws, the timer object stays non-null, so IsScanCompleted remains false until
        // a later restart succeeds.
        scanCompleteTimer.Start();
      }
      catch (Win32Exception)
      {
        // suppress exceptions when the main window is not active
      }
    }

    private void StopTimer()
    {
      if (scanCompleteTimer != null)
      {
        scanCompleteTimer.Dispose();
        scanCompleteTimer = null;
      }
    }

    private void AddSubscriber(VsEditorAdapter editorAdapter)
    {
      try
      {
        subscribers.Add(editorAdapter);
        // Only the first subscriber gets event handlers and starts the timer; later subscribers
        // only receive notifications.
        if (subscribers.Count == 1)
        {
          editorAdapter.TextChanged += editorPane_TextChanged;
          editorAdapter.ScrollChanged += editorPane_ScrollChanged;
          StartTimer();
        }
      }
      catch (Exception ex)
      {
        Tracer.WriteError(ex);
        throw;
      }
    }

    private void RemoveSubscriber(VsEditorAdapter editorPane)
    {
      try
      {
        int i = subscribers.IndexOf(editorPane);
        subscribers.RemoveAt(i);
        // When the removed editor was the first one, its handlers move to the new first
        // subscriber; if none remain, the timer is stopped and disposed.
        if (i == 0)
        {
          editorPane.TextChanged -= editorPane_TextChanged;
          editorPane.ScrollChanged -= editorPane_ScrollChanged;
          if (subscribers.Count > 0)
          {
            subscribers[0].TextChanged += this.editorPane_TextChanged;
            subscribers[0].ScrollChanged += this.editorPane_ScrollChanged;
          }
          else
            StopTimer();
        }
      }
      catch (Exception ex)
      {
        Tracer.WriteError(ex);
        throw;
      }
    }
    //VK2-7328
    private void editorPane_TextChanged(ITextEditor editor, TextChangedEventArgs args)
    {
      // Any text edit drops the cached regions before the scroll check, even when the scroll
      // maximum stays the same.
      if (outliningAdapter != null)
        outliningAdapter.ResetCache();
      CheckScrollInfo(editor);
    }

    private void editorPane_ScrollChanged(ITextEditor editor, bool vertical)
    {
      CheckScrollInfo(editor);
    }

    private void CheckScrollInfo(ITextEditor editor)
    {
      try
      {
        int min, max, visible, firstVisible;
        // Only the vertical maximum matters: a change from 120 to 95 resets the cache, notifies
        // subscribers, and stores 95, so a later call that again reads 95 does nothing.
        editor.GetScrollInfo(true, out min, out max, out visible, out firstVisible);
        if (lastScrollMaximum != max)
        {
          if (outliningAdapter != null)
            outliningAdapter.ResetCache();

          OnBeforeHiddenRegionChanged();
          OnAfterHiddenRegionChanged();
          lastScrollMaximum = max;

          // A pending scan has its completion pushed back; after completion, scroll changes do not
          // start the timer again.
          if (!IsScanCompleted)
            StartTimer();
        }
      }
      catch (Exception ex)
      {
        Tracer.WriteError(ex);
        throw;
      }
    }

    private void OnBeforeHiddenRegionChanged()
    {
      try
      {
        foreach (VsEditorAdapter editorAdapter in subscribers)
          editorAdapter.OnBeforeCollapseChanged();
      }
      catch (Exception ex)
      {
        Tracer.WriteError(ex);
        throw;
      }
    }

    private void OnAfterHiddenRegionChanged()
    {
      try
      {
        foreach (VsEditorAdapter editorAdapter in subscribers)
          editorAdapter.OnAfterCollapseChanged();
      }
      catch (Exception ex)
      {
        Tracer.WriteError(ex);
        throw;
      }
    }

    /// <summary>
    /// Reached only from TimerTick, after the timer has been disposed.
    /// </summary>
    private void OnScanCompleted()
    {
      try
      {
        foreach (VsEditorAdapter editorAdapter in subscribers)
          editorAdapter.OnRegionScanCompleted();
      }
      catch (Exception ex)
      {
        Tracer.WriteError(ex);
        throw;
      }
    }
  }
}
