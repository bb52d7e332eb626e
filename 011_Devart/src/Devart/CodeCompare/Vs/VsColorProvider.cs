/*
 * Supplies theme-dependent colors for compare views from the Visual Studio shell and rebuilds them
 * when the theme, system colors or editor background change. The constructor records the host's
 * major version from the process main module and subscribes to shell broadcast messages and text
 * manager events. Dispose releases both subscriptions through the stored cookies. SetColors fills
 * the color table from shell system colors and, on versions above 10, from themed colors read
 * through IVsUIShell5.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using Devart.Shell.Compare;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Devart.CodeCompare.Vs
{
  // IVsBroadcastMessageEvents used here to detect color scheme changes
  // IVsTextManagerEvents used here to detect color scheme changes
  public partial class VsColorProvider : Devart.Shell.Compare.ColorProvider, IVsBroadcastMessageEvents, IVsTextManagerEvents, IDisposable
  {
    /// <summary>
    /// Category GUIDs passed to GetThemedColor by SetColors.
    /// </summary>
    private static class EnvironmentColorGuids
    {
      internal static readonly Guid EnvironmentColorCategory = new Guid("7528D79E-B779-40D6-A2EE-B7BCB359BC04");
    }

    private static class TextEditorColorGuids
    {
      public static readonly Guid TextEditorCategory = new Guid("F1EDF8AE-1D00-4ed6-94DC-0A5F49E6A46E");
    }

    private static class ColorCategoryGuids
    {
      public static readonly Guid ColorCategory = new Guid("651971C7-F15E-4DDD-9EE8-4D34DDF993B9");
    }

    private readonly IServiceProvider serviceProvider;
    /// <summary>
    /// A zero cookie means there is no subscription, and Dispose skips the unadvise.
    /// </summary>
    private uint connectionPointCookie;
    /// <summary>
    /// Major file version of the host executable; values above 10 select the IVsUIShell5 path and a
    /// different system color id in SetColors.
    /// </summary>
    private int visualStudioVersion;
    private uint eventSinkCooke;
    private Color operationFailedEvenRowColor;

    public VsColorProvider(IServiceProvider serviceProvider)
    {
      this.serviceProvider = serviceProvider;
      this.operationFailedEvenRowColor = System.Drawing.SystemColors.Window;

      this.visualStudioVersion = FileVersionInfo.GetVersionInfo(Process.GetCurrentProcess().MainModule.FileName).FileMajorPart;

      IVsShell vsShell = serviceProvider.GetService(typeof(SVsShell)) as IVsShell;
      if (vsShell != null)
        vsShell.AdviseBroadcastMessages(this, out connectionPointCookie);

      // Subscribes to text manager events only when a connection point is obtained; eventSinkCooke
      // stays zero otherwise.
      Microsoft.VisualStudio.OLE.Interop.IConnectionPoint connectionPoint = GetEventSink();
      if (connectionPoint != null)
        connectionPoint.Advise(this, out eventSinkCooke);
    }

    public override Color GetDocumentBackgroundColor()
    {
      // Both SetColors and OnUserPreferencesChanged use this value, so their comparison stays
      // consistent.
      return VsUtils.GetDocumentBackgroundColor();
    }

    public void Dispose()
    {
      // Each cookie is reset to zero after unadvising, so a second Dispose call does nothing.
      if (this.connectionPointCookie != 0)
      {
        IVsShell vsShell = this.serviceProvider.GetService(typeof(SVsShell)) as IVsShell;
        if (vsShell != null)
          vsShell.UnadviseBroadcastMessages(this.connectionPointCookie);
        this.connectionPointCookie = 0;
      }

      if (this.eventSinkCooke != 0)
      {
        // The connection point is fetched again because only the cookie is stored.
        Microsoft.VisualStudio.OLE.Interop.IConnectionPoint connectionPoint = GetEventSink();
        if (connectionPoint != null)
          connectionPoint.Unadvise(this.eventSinkCooke);
        this.eventSinkCooke = 0;
      }
    }

    public int OnBroadcastMessage(uint msg, IntPtr wParam, IntPtr lParam)
    {
      const uint WM_THEMECHANGED = 0x031A;
      const uint WM_SYSCOLORCHANGE = 0x0015;

      // Only theme and system color change messages trigger a rebuild; every message is answered
      // with S_OK.
      if (msg == WM_THEMECHANGED || msg == WM_SYSCOLORCHANGE)
        UpdateColors();

      return VSConstants.S_OK;
    }

    /// <summary>
    /// Required by IVsTextManagerEvents; only user preference changes matter here.
    /// </summary>
    public void OnRegisterMarkerType(int iMarkerType)
    {
    }

    public void OnRegisterView(IVsTextView pView)
    {
    }

    public void OnUnregisterView(IVsTextView pView)
    {
    }

    public void OnUserPreferencesChanged(VIEWPREFERENCES[] pViewPrefs, FRAMEPREFERENCES[] pFramePrefs, LANGPREFERENCES[] pLangPrefs, FONTCOLORPREFERENCES[] pColorPrefs)
    {
      // Skips the rebuild while VsUtils is reading fonts and colors, and rebuilds only when the
      // editor background differs from the cached BackgroundColor by ARGB value.
      if (!VsUtils.IsFontsAndColorsReading)
        if (this.GetDocumentBackgroundColor().ToArgb() != base.GetColor(ColorIndex.BackgroundColor).ToArgb())
          this.UpdateColors();
    }

    protected override void SetColors(System.Collections.Generic.Dictionary<ColorIndex, System.Drawing.Color> colors)
    {
      IVsUIShell5 uiShell5 = null;
      // For example, major version 11 gives true, which selects id -217 and the IVsUIShell5
      // colors; version 10 gives false.
      bool more16Version = this.visualStudioVersion > 10;

      IVsUIShell2 uiShell2 = this.serviceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell2;
      if (more16Version)
        uiShell5 = this.serviceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell5;

      uint systemColor;
      // Dictionary.Add throws on a duplicate key, so the dictionary passed in must not already
      // hold any of these indexes.
      uiShell2.GetVSSysColorEx(more16Version ? -217 : -196, out systemColor);
      colors.Add(ColorIndex.BackgroundButtonMouseOverColor, ColorTranslator.FromWin32((int)systemColor));

      uiShell2.GetVSSysColorEx(-266, out systemColor);
      colors.Add(ColorIndex.ForegroundButtonMouseOverColor, ColorTranslator.FromWin32((int)systemColor));

      uiShell2.GetVSSysColorEx(-29, out systemColor);
      colors.Add(ColorIndex.ForegroundButtonPressedColor, ColorTranslator.FromWin32((int)systemColor));

      uiShell2.GetVSSysColorEx(-267, out systemColor);
      colors.Add(ColorIndex.BackgroundButtonPressedColor, ColorTranslator.FromWin32((int)systemColor));
      // The same pressed color is reused as the toggle button background.
      colors.Add(ColorIndex.ToggleButtonBackgroundColor, ColorTranslator.FromWin32((int)systemColor));

      colors.Add(ColorIndex.BackgroundColor, this.GetDocumentBackgroundColor());
      colors.Add(ColorIndex.DefaultTextForegroundColor, uiShell5 == null ? System.Drawing.SystemColors.WindowText : GetSystemColor(uiShell5, TextEditorColorGuids.TextEditorCategory, "Plain Text"));

      // Without IVsUIShell5, the filtered background falls back to the document background and the
      // highlighter uses a fixed blue.
      if (uiShell5 == null)
      {
        colors.Add(ColorIndex.FilteredBackgroundColor, this.GetDocumentBackgroundColor());
        colors.Add(ColorIndex.HighlighterForegroundColor, Color.FromArgb(51, 153, 255));
      }
      else
      {
        colors.Add(ColorIndex.FilteredBackgroundColor, GetBrush(uiShell5, EnvironmentColorGuids.EnvironmentColorCategory, "VsBrush.Background"));
        colors.Add(ColorIndex.HighlighterForegroundColor, GetBrush(uiShell5, EnvironmentColorGuids.EnvironmentColorCategory, "VsBrush.TextBoxBackground"));
      }
    }

    private Color GetBrush(IVsUIShell5 shell5, Guid brushTypeGuid, string brushKind)
    {
      // The themed value carries alpha in the top byte, red in the lowest byte, green in bits 8–15
      // and blue in bits 16–23. For example, 0xFF332211 gives A=255, R=0x11, G=0x22, B=0x33.
      var colorInARGB = (int)shell5.GetThemedColor(ref brushTypeGuid, brushKind, (uint)__THEMEDCOLORTYPE.TCT_Background);
      return System.Drawing.Color.FromArgb((colorInARGB >> 24) & 0xff, colorInARGB & 0xff, (colorInARGB >> 8) & 0xff, (colorInARGB >> 16) & 0xff);
    }

    private Color GetSystemColor(IVsUIShell5 shell5, Guid systemColorGuid, string systemColorKind)
    {
      // Same unpacking as GetBrush, but this reads the foreground color of the entry instead of
      // the background.
      var colorInARGB = (int)shell5.GetThemedColor(ref systemColorGuid, systemColorKind, (uint)__THEMEDCOLORTYPE.TCT_Foreground);
      return System.Drawing.Color.FromArgb((colorInARGB >> 24) & 0xff, colorInARGB & 0xff, (colorInARGB >> 8) & 0xff, (colorInARGB >> 16) & 0xff);
    }
  }
}
