/*
 * Picks which running compare environment, Visual Studio or standalone, should receive a
 * command-line request, or launches one. The constructor searches at once: under a static lock it
 * scores the active listeners by how well they can handle the files, possibly asking the user
 * through a dialog. If nothing fits, it waits on a second lock, searches again and then starts the
 * configured executable. FoundHandler later resolves the chosen process to its pipe listener,
 * polling for a freshly launched one, and releases the second lock that DoSearch kept held after a
 * launch. That result is computed once and cached.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Devart.CodeCompare.Ipc;
using Devart.Common.Ipc;
using Devart.CodeCompare.Properties;

namespace CodeCompareCmd
{
  /// <summary>
  /// FindVsOrStandalone drops Visual Studio listeners for Standalone and standalone listeners for
  /// VisualStudio; Auto and Default accept both, and CreateProcess launches Visual Studio only for
  /// VisualStudio.
  /// </summary>
  enum EnvironmentType
  {
    Auto,

    /// <summary>
    /// IDE environment.
    /// </summary>
    VisualStudio,

    /// <summary>
    /// Standalone environment.
    /// </summary>
    Standalone,

    Default,
  }

  /// <summary>
  /// Provide interface to search CodeCompare environment to handle IPC commands.
  /// </summary>
  public interface IHandlerSearcher
  {
    /// <summary>
    /// Gets value indicating whether handler is already found.
    /// </summary>
    bool IsHandlerFound { get; }

    /// <summary>
    /// Gets value indicating whether launched handler is updating itself.
    /// </summary>
    bool IsFoundHandlerUpdating { get; }

    /// <summary>
    /// Search CodeCompare environment to distribute IPC command if not already searched.
    /// </summary>
    PipeIdentifier FoundHandler { get; }

    /// <summary>
    /// This function waits until internally searched CodeCompare instance ready to handle
    /// IPC commands.
    /// </summary>
    /// <param name="force">Pass <b>True</b> to always wait even if found instance is updating itself.</param>
    /// <returns>True if found instance is ready.</returns>
    bool IsHanlderReady(bool force);
  }

  internal sealed class HandlerSearcher : IHandlerSearcher
  {
    /// <summary>
    /// Static, so shared by every searcher; held only around the first lookup in DoSearch.
    /// </summary>
    private static readonly NamedLock m_mutex = new NamedLock("CodeCompareCmd.HandlerSearch");
    /// <summary>
    /// Held from DoSearch's second phase until a launched process is resolved in FoundHandler, so
    /// another search waits for a starting environment instead of launching a second one.
    /// </summary>
    private static readonly NamedLock m_waitForDistributingEvent = new NamedLock("CodeCompareCmd.HandlerDistributing");

    /// <summary>
    /// Scores per listener for this searcher's lifetime; zero scores are not stored, so such
    /// listeners are queried again on each call.
    /// </summary>
    private readonly Dictionary<PipeIdentifier, int> m_estimationCache = new Dictionary<PipeIdentifier, int>();
    private readonly bool m_disableReusing;
    private readonly CompareProcessHelper m_compareProcessHelper;
    private readonly EnvironmentType m_environmentType;
    private readonly bool m_needRecolect;
    /// <summary>
    /// Process chosen or launched; null means no handler, and IsHandlerFound reads it.
    /// </summary>
    private int? m_processId;
    private ListenerType m_processType;
    /// <summary>
    /// True once FoundHandler has run, whether or not it matched a listener.
    /// </summary>
    private bool m_handlerFound;
    /// <summary>
    /// TickCount at launch; non-null only when StartProcess started the process, which is what
    /// FoundProcessJustCreated checks.
    /// </summary>
    private int? m_waitResultProcessId;
    private bool mIsProcessToBeUpdated;
    /// <summary>
    /// Listener matched to m_processId by FoundHandler; null until matched.
    /// </summary>
    private PipeIdentifier m_resultProcessId;
    // Set when the user chose the standalone app in the dialog and none runs, so one is launched.
    private bool m_standaloneChosen;

    public HandlerSearcher(CompareProcessHelper compareProcessHelper, EnvironmentType environmentType, bool disableReusing, bool needRecollect)
    {
      m_compareProcessHelper = compareProcessHelper;
      m_disableReusing = disableReusing;
      m_environmentType = environmentType;
      m_needRecolect = needRecollect;
      // The whole search, including any dialog or launch, runs inside the constructor.
      DoSearch();
    }

    public PipeIdentifier FoundHandler
    {
      get
      {
        if (m_handlerFound)
        {
          return m_resultProcessId;
        }

        // Set before polling, so later reads return the cached result, even null, without polling
        // again.
        m_handlerFound = true;

        try
        {
          if (m_processId != null)
          {
            // Counts 500 ms polls: 20 (about 10 s) for an already running process; for a launched
            // one, 30 minus the half-seconds elapsed since launch, floored at 0, plus 10. Example:
            // launched 4000 ms ago gives 30 - 8 + 10 = 32 polls, about 16 s; after 20000 ms it
            // gives 0 + 10 = 10 polls.
            int maxDelay;
            if (!m_waitResultProcessId.HasValue)
            {
              maxDelay = 20;
            }
            else
            {
              maxDelay = (30 - (Environment.TickCount - m_waitResultProcessId.Value) / 500);
              if (maxDelay < 0)
              {
                maxDelay = 0;
              }

              maxDelay = maxDelay + 10;
            }

            for (int i = 0; i < maxDelay; i++)
            {
              Thread.Sleep(500);

              // The first poll skips the liveness check; from the second on, a process that has
              // exited ends the wait early and falls through to the timeout error.
              if (i > 0 && !Process_IsAlive())
              {
                break;
              }

              // Listeners are matched by process id, since only the id is known after a search or
              // launch.
              foreach (var listener in IPCService.Instance.GetActiveListeners())
              {
                if (listener.ProcessId == m_processId)
                {
                  m_resultProcessId = listener;
                  return m_resultProcessId;
                }
              }
            }

            // Reached when polls run out or the process exits; the getter then returns null.
            m_compareProcessHelper.ShowTimeoutError(m_processType, m_disableReusing);
          }

          return null;
        }
        finally
        {
          // Released after a launch, even on failure, so another command-line process waiting in
          // DoSearch is not blocked forever. This pairs with the release skipped in DoSearch after a
          // launch.
          if (FoundProcessJustCreated)
          {
            m_waitForDistributingEvent.Release();
          }
        }
      }
    }

    public bool IsHandlerFound => m_processId.HasValue;
    public bool IsFoundHandlerUpdating => mIsProcessToBeUpdated;
    private bool FoundProcessJustCreated => m_waitResultProcessId.HasValue;

    /// <summary>
    /// Without force, a just-launched handler counts as ready only if FoundHandler has already
    /// matched it, so the call never polls; otherwise it reads FoundHandler, which may poll for
    /// seconds on its first call.
    /// </summary>
    public bool IsHanlderReady(bool force)
    {
      if (!IsHandlerFound)
      {
        return false;
      }

      if (force || !FoundProcessJustCreated)
      {
        return FoundHandler != null;
      }

      return m_resultProcessId != null;
    }

    /// <summary>
    /// Process.GetProcessById throws when no process has that id, which the catch turns into false.
    /// </summary>
    private bool Process_IsAlive()
    {
      if (m_processId != null)
      {
        try
        {
          if (Process.GetProcessById(m_processId.Value) != null)
            return true;
        }
        catch { }
      }

      return false;
    }

    /// <summary>
    /// Two phases: a quick lookup under m_mutex, then, if nothing was found, a second lookup under
    /// m_waitForDistributingEvent followed by a launch. A cancelled dialog ends the search with no
    /// handler and no launch.
    /// </summary>
    private void DoSearch()
    {
      // check main mutex
      m_mutex.WaitOne();

      try
      {
        // try to find window immediately.
        PipeIdentifier foundHandler = FindHandler(out var stop);
        if (stop)
        {
          return;
        }

        if (foundHandler != null)
        {
          m_processId = foundHandler.ProcessId;
          m_processType = foundHandler.ListenerType;
          return;
        }
      }
      finally
      {
        // Released before the second phase so other searches can run their quick lookup while this
        // one waits.
        m_mutex.Release();
      }

      try
      {
        // wait a bit to allow running processes search another cmd process if exists
        if (m_waitForDistributingEvent.WaitOne() && !m_standaloneChosen)
        {
          // any other process has finished launching by now, so its window can be found.
          // if other process exist it will complete search while we are trying to reach this point, so
          // locking main mutex is guaranteed to hang until other process will get results.

          PipeIdentifier foundHandler = FindHandler(out var stop);
          if (stop)
          {
            return;
          }

          if (foundHandler != null)
          {
            m_processId = foundHandler.ProcessId;
            m_processType = foundHandler.ListenerType;
            return;
          }
        }

        // Reached when the wait failed, the user chose standalone with none running, or the second
        // lookup found nothing.
        CreateProcess();
      }
      finally
      {
        // The lock stays held only when a process was just launched; FoundHandler releases it once
        // that process is resolved.
        if (!m_processId.HasValue || !FoundProcessJustCreated)
        {
          m_waitForDistributingEvent.Release();
        }
      }
    }

    /// <summary>
    /// Returns the highest-scoring listener allowed by m_environmentType; a listener must score
    /// above zero, and on ties the earlier one wins. Null if none qualifies.
    /// </summary>
    private PipeIdentifier FindVsOrStandalone(List<PipeIdentifier> listeners)
    {
      PipeIdentifier resultIdentifier = null;
      int bestEstimation = 0;
      foreach (var identifier in listeners)
      {
        if (identifier.ListenerType == ListenerType.VisualStudio &&
            m_environmentType == EnvironmentType.Standalone)
        {
          continue;
        }

        if (identifier.ListenerType == ListenerType.Standalone &&
            m_environmentType == EnvironmentType.VisualStudio)
        {
          continue;
        }

        int estimation = EstimateProcess(identifier);
        if (estimation > bestEstimation)
        {
          resultIdentifier = identifier;
          bestEstimation = estimation;
        }
      }

      return resultIdentifier;
    }

    /// <summary>
    /// Unlike FindVsOrStandalone this ignores m_environmentType. Keeps listeners scoring above
    /// zero, sorted ascending so the best is last; bestEstimation is the top score, or 0 if none
    /// remain.
    /// </summary>
    private List<PipeIdentifier> ChooseBest(List<PipeIdentifier> listeners, out int bestEstimation)
    {
      bestEstimation = 0;
      var result = new List<KeyValuePair<PipeIdentifier, int>>();
      foreach (var identifier in listeners)
      {
        int estimation = EstimateProcess(identifier);
        if (estimation > 0)
        {
          if (estimation > bestEstimation)
          {
            bestEstimation = estimation;
          }

          result.Add(new KeyValuePair<PipeIdentifier, int>(identifier, estimation));
        }
      }

      result.Sort((a, b) => a.Value.CompareTo(b.Value));

      return result.ConvertAll(a => a.Key);
    }

    private PipeIdentifier FindHandler(out bool cancel)
    {
      cancel = false;
      PipeIdentifier bestHandler;
      var listeners = GetListeners();
      bestHandler = FindVsOrStandalone(listeners);

      if (bestHandler != null)
      {
        var choiceBehavior = CompareRegistry.EnvironmentChoiceBehavior;
        // The dialog path is skipped when recollection is requested, standalone is always
        // preferred, or the standalone environment was asked for; the best match is then used
        // directly.
        if (!m_needRecolect && choiceBehavior != EnvironmentChoiceBehavior.AlwaysUseStandalone &&
            (m_environmentType != EnvironmentType.Standalone))
        {
          if (listeners.Count > 1 ||
              (choiceBehavior == EnvironmentChoiceBehavior.PromptVSOrSeveral && listeners.Count == 1 &&
               bestHandler.ListenerType == ListenerType.VisualStudio))
          {
            var bestHandlers = ChooseBest(listeners, out var bestEstimation);
            // A top score below 5 means no candidate is the parent handler, has a file in a
            // project or was recently used: a plain Visual Studio listener scores 1 and a plain
            // standalone one 2, while recent use alone lifts a Visual Studio one to 6.
            if (bestEstimation < 5 && bestHandlers.Count > 1)
            {
              using (var dialog = new EnvironmentChoiceDialog(bestHandler, bestHandlers))
              {
                dialog.ShowDialog();
                if (dialog.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                  choiceBehavior = dialog.UseStandalone ? EnvironmentChoiceBehavior.AlwaysUseStandalone
                    : EnvironmentChoiceBehavior.PromptSeveral;
                  CompareRegistry.EnvironmentChoiceBehavior = choiceBehavior;
                  if (choiceBehavior == EnvironmentChoiceBehavior.AlwaysUseStandalone)
                  {
                    if (bestHandler.ListenerType != ListenerType.Standalone)
                    {
                      // ChooseBest sorts ascending, so FindLast takes the highest-scoring
                      // standalone listener.
                      bestHandler = bestHandlers.FindLast(h => h.ListenerType == ListenerType.Standalone);
                    }

                    // No standalone running: DoSearch then skips its second lookup and launches
                    // one.
                    m_standaloneChosen = bestHandler == null;
                  }
                  else
                  {
                    bestHandler = dialog.SelectedHandler;
                  }

                  if (bestHandler != null)
                  {
                    CompareRegistry.RecentUsedId = bestHandler.Guid;
                  }

                  return bestHandler;
                }
                else
                {
                  // Cancel stops DoSearch from searching again or launching.
                  cancel = true;
                  return null;
                }
              }
            }
          }
        }

        if (bestHandler.Guid != CompareRegistry.RecentUsedId)
        {
          // reset recent guid if used environment was changed manually.
          CompareRegistry.RecentUsedId = Guid.Empty;
        }

        return bestHandler;
      }

      return null;
    }

    private List<PipeIdentifier> GetListeners()
    {
      var tmpListeners = IPCService.Instance.GetActiveListeners();
      var result = new List<PipeIdentifier>();
      foreach (var identifier in tmpListeners)
      {
        if (identifier.ListenerType != ListenerType.VisualStudio
          && identifier.ListenerType != ListenerType.Standalone)
        {
          continue;
        }

        // With reuse disabled, the parent Visual Studio instance is never a candidate, so another
        // environment is found or launched.
        if (identifier.ListenerType == ListenerType.VisualStudio &&
            identifier.Equals(m_compareProcessHelper.ParentHandler) && m_disableReusing)
        {
          continue;
        }

        result.Add(identifier);
      }

      return result;
    }

    /// <summary>
    /// Score: 100 for the parent handler, else 1; plus 15 for each file already in a project and 5
    /// for the most recently used environment; doubled for standalone. Example: parent Visual
    /// Studio with two files in a project scores 100 + 30 = 130; a recently used standalone with
    /// none scores (1 + 5) × 2 = 12.
    /// </summary>
    private int EstimateProcess(PipeIdentifier pipeIdentifier)
    {
      if (!m_estimationCache.TryGetValue(pipeIdentifier, out int result))
      {
        var ipcResult = m_compareProcessHelper.CheckFileSupport(pipeIdentifier);

        // any result besides file support flags means the files can't be handled
        if ((ipcResult & ~IpcResult.FileSupportMask) != 0)
          return 0;

        result = pipeIdentifier.Equals(m_compareProcessHelper.ParentHandler) ? 100 : 1;

        if ((ipcResult & IpcResult.File1InProject) != 0)
          result += 15;
        if ((ipcResult & IpcResult.File2InProject) != 0)
          result += 15;
        if ((ipcResult & IpcResult.File3InProject) != 0)
          result += 15;
        if ((ipcResult & IpcResult.File4InProject) != 0)
          result += 15;

        if (CompareRegistry.RecentUsedId == pipeIdentifier.Guid)
          result += 5;

        if (pipeIdentifier.ListenerType == ListenerType.Standalone)
          result *= 2;

        m_estimationCache[pipeIdentifier] = result;
      }

      return result;
    }

    /// <summary>
    /// Records type, id and launch time; the launch time makes FoundProcessJustCreated true, which
    /// switches FoundHandler to the launch wait and defers the lock release.
    /// </summary>
    private void StartProcess(ProcessStartInfo psi, ListenerType listenerType)
    {
      if (psi != null)
      {
        var process = Process.Start(psi);
        m_processType = listenerType;
        m_processId = process.Id;
        m_waitResultProcessId = Environment.TickCount;
      }
    }

    /// <summary>
    /// Visual Studio is launched only when explicitly requested and configured; otherwise
    /// standalone, whose outdated-host flag is exposed as IsFoundHandlerUpdating. With neither
    /// configured an error is shown and m_processId stays null.
    /// </summary>
    private void CreateProcess()
    {
      if (m_environmentType == EnvironmentType.VisualStudio && CompareRegistry.VSStartInfo != null)
      {
        StartProcess(CompareRegistry.VSStartInfo, ListenerType.VisualStudio);
      }
      else if (CompareRegistry.StandaloneStartInfo != null)
      {
        mIsProcessToBeUpdated = CompareRegistry.HostExeIsOutdated;
        StartProcess(CompareRegistry.StandaloneStartInfo, ListenerType.Standalone);
      }
      else
      {
        m_compareProcessHelper.ShowError(Devart.CodeCompare.Properties.Resources.NoStandaloneOrVsEnvironmentFound);
      }
    }
  }
}
