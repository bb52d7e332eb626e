/*
 * Supplies the Studio palette for compare views, with SetColors filling a color table keyed by
 * ColorIndex from the visual style, system colors and the document background. The constructor
 * subscribes to three events: style and system-theme changes rebuild the table through
 * UpdateColors, and option changes rebuild it only when the document background has actually
 * changed. Dispose detaches the style handlers if the visual style service can still be found.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Devart.Shell.Studio;
using Devart.Shell.Compare;
using Devart.Shell;

namespace Devart.CodeCompare.Studio
{
 public partial class StudioColorProvider : ColorProvider, IDisposable
 {
  #region .ctor

  public StudioColorProvider()
  {
   ServiceManager.GetService<IVisualStyleService>().StyleChanged += new EventHandler(StudioColorProvider_StyleChanged);
   ServiceManager.GetService<IVisualStyleService>().SystemThemeChanged += new EventHandler(StudioColorProvider_SystemThemeChanged);
   ServiceManager.GetService<IOptionService>().OptionsChanged += new OptionsChangedEventHandler(StudioColorProvider_OptionsChanged);
  }

  public void Dispose()
  {
   // TryGetService is used so that a missing visual style service simply skips detaching instead
   // of failing.
   IVisualStyleService s = ServiceManager.TryGetService<IVisualStyleService>();
   if (s != null)
   {
    s.StyleChanged -= new EventHandler(StudioColorProvider_StyleChanged);
    s.SystemThemeChanged -= new EventHandler(StudioColorProvider_SystemThemeChanged);
   }
  }

  #endregion

  protected override void SetColors(Dictionary<ColorIndex, Color> colors)
  {
   Color defaultDocumentColor = Color.Blue;
   // Only bsBack3 depends on the active style, and any style not listed falls back to ButtonFace.
   switch (ServiceManager.GetService<IVisualStyleService>().Style)
   {
    case VisualStyle.Wave: colors.Add(ColorIndex.bsBack3, Color.FromArgb(238, 238, 242)); break;
    case VisualStyle.Blue: colors.Add(ColorIndex.bsBack3, Color.FromArgb(214, 219, 233)); break;
    case VisualStyle.Dark: colors.Add(ColorIndex.bsBack3, Color.FromArgb(45, 45, 48)); break;
    case VisualStyle.Light: colors.Add(ColorIndex.bsBack3, Color.FromArgb(241, 241, 241)); break;
    default: colors.Add(ColorIndex.bsBack3, SystemColors.ButtonFace); break;
   }
   colors.Add(ColorIndex.bsBack4, GetDocumentBackgroundColor());
   colors.Add(ColorIndex.bsBack5, SystemColors.Window);
   colors.Add(ColorIndex.bsBack6, GetDocumentBackgroundColor());
   colors.Add(ColorIndex.bsBack7, Color.FromArgb(51, 153, 255));
   // bsBack8 mirrors bsBack3 through GetColor, and each key is added exactly once because
   // Dictionary.Add throws on a duplicate key.
   colors.Add(ColorIndex.bsBack8, GetColor(ColorIndex.bsBack3));
   colors.Add(ColorIndex.bsBack9, SystemColors.ControlDark);
   colors.Add(ColorIndex.bsBack10, SystemColors.ControlDark);
   colors.Add(ColorIndex.bsBack11, defaultDocumentColor);
   colors.Add(ColorIndex.SelectedBackground, SystemColors.Highlight);
   colors.Add(ColorIndex.TextSelected, SystemColors.HighlightText);
  }

  void StudioColorProvider_StyleChanged(object sender, EventArgs e)
  {
   UpdateColors();
  }

  void StudioColorProvider_SystemThemeChanged(object sender, EventArgs e)
  {
   UpdateColors();
  }

  void StudioColorProvider_OptionsChanged(string optionsGroupName)
  {
   // The table is rebuilt only for the NodeAutoText group and only when the document background no
   // longer matches the stored bsBack4, which avoids needless refreshes on other option changes.
   if (optionsGroupName == Shell.StudioSettings.NodeAutoText && GetDocumentBackgroundColor() != GetColor(ColorIndex.bsBack4))
    UpdateColors();
  }
 }
}
