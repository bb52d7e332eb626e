/*
 * Decides whether to show a tooltip pane at the bottom of compare windows and keeps its state
 * between sessions in the current user's registry. Each AttachTooltip call counts one use. The
 * first call only schedules a random show date. Once the use count reaches the threshold and that
 * date has passed, a VSGTooltip inside an ElementHost is added to the window. Closing the tooltip
 * sets a new show date, and clicking its link turns tooltips off; both remove the tooltip from
 * every window. The window-to-host dictionary is the shared state that keeps each window to one
 * tooltip.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms.Integration;
using System.Drawing;
using Microsoft.Win32;
using Devart.CodeCompare;
using Devart.CodeCompare.Vs;

static class TrialTooltipManager
{
  /// <summary>
  /// Minimum number of recorded uses before a tooltip can appear.
  /// </summary>
  private const int StartUsageTimes = 100;
  private const int ShowDelayInDaysMin = 14;
  /// <summary>
  /// With both limits at 14, GenerateRandomShowDelay returns 14 + Next(14), which is 14 to 27 days
  /// ahead.
  /// </summary>
  private const int ShowDelayInDaysMax = 14;

  /// <summary>
  /// Maps each window that shows a tooltip to its host control, so a window never gets a second
  /// tooltip and cleanup can find the host.
  /// </summary>
  private static Dictionary<VsCompareWindowPane, ElementHost> compareControlDictionary;

  static TrialTooltipManager()
  {
    compareControlDictionary = new Dictionary<VsCompareWindowPane, ElementHost>();
  }

  private static bool AllowTooltips
  {
    get
    {
      // Defaults to true when the value is missing; a value that cannot be parsed makes TryParse
      // leave false in result.
      bool result = true;
      object data = GetDataFromRegistry(ResourceKeys.ResourceKeyTwo + ResourceStrings.ResolveString(-971268041));
      if (data != null)
      {
        Boolean.TryParse(data.ToString(), out result);
      }
      return result;
    }
    set { SetDataToRegistry(ResourceKeys.ResourceKeyTwo + ResourceStrings.ResolveString(-971268041), value); }
  }

  private static int UsageTimes
  {
    get
    {
      int result = 0;
      object data = GetDataFromRegistry(ResourceKeys.ResourceKeyTwo + ResourceStrings.ResolveString(-971268059));
      if (data != null)
      {
        Int32.TryParse(data.ToString(), out result);
      }
      return result;
    }
    set { SetDataToRegistry(ResourceKeys.ResourceKeyTwo + ResourceStrings.ResolveString(-971268059), value); }
  }

  private static DateTime ShowDelayTo
  {
    get
    {
      // A missing or unparsable value gives DateTime.MinValue, which AttachTooltip treats as no
      // date scheduled yet.
      DateTime result = DateTime.MinValue;
      object data = GetDataFromRegistry(ResourceKeys.ResourceKeyTwo + ResourceStrings.ResolveString(-971267873));
      if (data != null)
      {
        DateTime.TryParse(data.ToString(), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out result);
      }
      return result;
    }
    // Stored as invariant-culture text so the getter can parse it back whatever the user's locale.
    set { SetDataToRegistry(ResourceKeys.ResourceKeyTwo + ResourceStrings.ResolveString(-971267873), value.ToString(ResourceStrings.ResolveString(-971267890), System.Globalization.CultureInfo.InvariantCulture)); }
  }

  public static void AttachTooltip(VsCompareWindowPane window)
  {
    if (window == null)
      throw new ArgumentNullException(ResourceStrings.ResolveString(-971267850));

    if (!AllowTooltips)
      return;

    int usageTimes = UsageTimes;
    DateTime showDelayTo = ShowDelayTo;
    try
    {
      // The first call only schedules the show date; no tooltip appears then, even if the use
      // count is already high.
      if (showDelayTo == DateTime.MinValue)
      {
        ShowDelayTo = GenerateRandomShowDelay();
      }
      else
      {
        if (usageTimes >= StartUsageTimes)
        {
          // Also requires ResourceKeyFour to be non-empty.
          if ((DateTime.Now - showDelayTo).TotalDays > 0 && !String.IsNullOrEmpty(ResourceKeys.ResourceKeyFour))
          {
            if (!compareControlDictionary.ContainsKey(window))
            {
              window.AddClosed(new EventHandler(Window_Destroy));
              ElementHost host = CreateWindowsForms7ElementHost();
              window.Controls.Add(host);
              compareControlDictionary.Add(window, host);
            }
          }
        }
      }
    }
    finally
    {
      // The count is written in finally, so every call that gets past the AllowTooltips check is
      // counted even if attaching fails. For example, a stored 99 fails the threshold on this call
      // and becomes 100, so the next call can show the tooltip.
      UsageTimes = usageTimes + 1;
    }
  }

  public static void CloseAllTooltips()
  {
    // Loops over a copy of the keys because RemoveTooltipFromWindow removes entries from the
    // dictionary.
    foreach (VsCompareWindowPane window in new List<VsCompareWindowPane>(compareControlDictionary.Keys))
    {
      RemoveTooltipFromWindow(window);
    }
    compareControlDictionary.Clear();
  }

  private static DateTime GenerateRandomShowDelay()
  {
    // Seeded from the clock's tick count, cut down to an int.
    Random randomGenerator = new Random(unchecked((int)DateTime.Now.Ticks));
    int randomSpan = ShowDelayInDaysMin + randomGenerator.Next(ShowDelayInDaysMax);
    return DateTime.Now.AddDays(randomSpan);
  }

  private static ElementHost CreateWindowsForms7ElementHost()
  {
    VSGTooltip pane = new VSGTooltip();
    pane.Closed += Pane_Closed;
    pane.LinkClicked += Pane_LinkClicked;
    return new ElementHost() { Size = new Size((int)pane.Width, (int)(pane.Height)), Child = pane, Dock = System.Windows.Forms.DockStyle.Bottom };      
  }

  private static void RemoveTooltipFromWindow(VsCompareWindowPane window)
  {
    if (window == null)
      throw new ArgumentNullException(ResourceStrings.ResolveString(-971267850));

    if (compareControlDictionary.ContainsKey(window))
    {
      // Removing a new delegate for the same static method detaches the handler added in
      // AttachTooltip, because delegates to static methods compare by method.
      window.RemoveClosed(new EventHandler(Window_Destroy));
      ElementHost host = compareControlDictionary[window];
      VSGTooltip pane = host.Child as VSGTooltip;
      pane.Closed -= Pane_Closed;
      host.Dispose();
      compareControlDictionary.Remove(window);
    }
  }

  private static void Window_Destroy(object sender, EventArgs e)
  {
    VsCompareWindowPane window = sender as VsCompareWindowPane;
    if (window != null)
    {
      RemoveTooltipFromWindow(window);
    }
  }

  private static void Pane_Closed(object sender, EventArgs e)
  {
    // Closing the tooltip puts it off by another 14 to 27 days and removes it from all windows.
    ShowDelayTo = GenerateRandomShowDelay();
    CloseAllTooltips();
  }

  private static void Pane_LinkClicked(object sender, EventArgs e)
  {
    // Storing false turns tooltips off for later sessions too.
    AllowTooltips = false;
    CloseAllTooltips();
  }

  private static object GetDataFromRegistry(string name)
  {
    try
    {
      // A registry read error or a missing key both return null, so the property getters use their
      // defaults.
      using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ProductPaths.RegistryKey, false))
      {
        if (key != null)
        {
          return key.GetValue(name);
        }
      }
    }
    catch
    {
    }
    return null;
  }

  private static void SetDataToRegistry(string name, object value)
  {
    try
    {
      // Opens the key for writing; if the key does not exist nothing is written, and errors are
      // swallowed.
      using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ProductPaths.RegistryKey, true))
      {
        if (key != null)
        {
          key.SetValue(name, value);
        }
      }
    }
    catch
    {
    }
  }
}
