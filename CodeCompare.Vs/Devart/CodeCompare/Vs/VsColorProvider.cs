/*
 * Supplies the compare view's palette from the Visual Studio shell. The constructor records the
 * host's major version and subscribes to shell broadcast messages and text manager events. A
 * system color change, a theme change or a changed editor background makes it call the inherited
 * UpdateColors. SetColors builds the palette from shell system colors, and from themed tree-view
 * colors when IVsUIShell5 is available. Dispose undoes both subscriptions with the cookies saved
 * at subscription time.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using System.Drawing;
using Devart.Shell.Compare;
using System.Diagnostics;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio;
using IServiceProvider = System.IServiceProvider;

namespace Devart.CodeCompare.Vs
{
    public partial class VsColorProvider : ColorProvider, IVsBroadcastMessageEvents, IVsTextManagerEvents, IDisposable
    {
        /// <summary>
        /// Kept so that Dispose can look up the shell again to unadvise and SetColors can query
        /// colors later.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// A value of 0 means not subscribed, and Dispose checks it before unadvising.
        /// </summary>
        private uint _broadcastCookie;
        private int _vsVersion;
        private uint _textManagerCookie;
        private Color _backgroundColor;

        public VsColorProvider(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;

            _backgroundColor = SystemColors.Window;

            // The host's major file version decides whether themed colors are used. Versions above
            // 10 use them.
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(Process.GetCurrentProcess().MainModule.FileName);
            _vsVersion = info.FileMajorPart;

            // If the shell service cannot be obtained, no broadcast subscription is made and the
            // cookie stays 0.
            IVsShell vsShell = serviceProvider.GetService(typeof(SVsShell)) as IVsShell;
            if (vsShell != null)
                vsShell.AdviseBroadcastMessages(this, out _broadcastCookie);

            // A null connection point leaves the text manager cookie at 0, so Dispose skips that
            // unsubscription.
            IConnectionPoint textManagerEventsConnection = GetTextManagerEventsConnection();
            if (textManagerEventsConnection != null)
                textManagerEventsConnection.Advise(this, out _textManagerCookie);
        }

        public override Color GetDocumentBackgroundColor()
        {
            // OnUserPreferencesChanged compares this value with the current palette entry to
            // detect a background change.
            return VsUtils.GetDocumentBackgroundColor();
        }

        public void Dispose()
        {
            // Each cookie is reset to 0 after unadvising, so a second Dispose call does nothing.
            if (_broadcastCookie != 0)
            {
                IVsShell vsShell = _serviceProvider.GetService(typeof(SVsShell)) as IVsShell;
                if (vsShell != null)
                    vsShell.UnadviseBroadcastMessages(_broadcastCookie);
                _broadcastCookie = 0;
            }
            if (_textManagerCookie != 0)
            {
                // The connection point is looked up again here because it is not stored after the
                // constructor.
                IConnectionPoint mTextEditorEventCookie = GetTextManagerEventsConnection();
                if (mTextEditorEventCookie != null)
                    mTextEditorEventCookie.Unadvise(_textManagerCookie);
                _textManagerCookie = 0;
            }
        }


        public int OnBroadcastMessage(uint msg, IntPtr wParam, IntPtr lParam)
        {
            // These are the standard Windows message ids for system color and theme changes. Other
            // messages are ignored, and S_OK is returned in every case.
            const uint WM_SYSCOLORCHANGE = 0x0015;
            const uint WM_THEMECHANGED = 0x031A;

            if (msg == WM_SYSCOLORCHANGE || msg == WM_THEMECHANGED)
                UpdateColors();

            return VSConstants.S_OK;
        }

        /// <summary>
        /// The text manager callbacks are required by the interface, but registration events need
        /// no work here.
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
            // Preference changes are ignored while VsUtils reports that fonts and colors are being
            // read.
            if (VsUtils.IsFontsAndColorsReading)
                return;
            // The palette is rebuilt only when the editor background actually changes.
            if (GetDocumentBackgroundColor().ToArgb() != GetColor(ColorIndex.DocumentBackground).ToArgb())
                UpdateColors();
        }

        /// <summary>
        /// Colors are added with Add, so the dictionary must not already contain these keys.
        /// </summary>
        protected override void SetColors(Dictionary<ColorIndex, Color> colors)
        {
            // Shell system color ids passed to GetVSSysColorEx. The menu background id depends on
            // whether themed colors are used.
            const int ThemedMenuBackgroundColor = -217;
            const int MenuBackgroundColor = -196;
            const int HeaderTextColor = -266;
            const int GrayTextColor = -29;
            const int CommandBarTextColor = -267;

            IVsUIShell5 uiShell5 = null;

            // For example, a major version of 10 gives false, so the non-themed menu id is used,
            // no IVsUIShell5 is requested, and the tree view gets fallback colors. A major version
            // of 11 gives true.
            bool useThemedColors = (this._vsVersion > 10);
            // Calls below use uiShell2 without a null check, so the SVsUIShell service must
            // implement IVsUIShell2.
            IVsUIShell2 uiShell2 = _serviceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell2;

            if (useThemedColors)
            {
                uiShell5 = _serviceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell5;
            }
            
            uint vsColor;

            uiShell2.GetVSSysColorEx(useThemedColors ? ThemedMenuBackgroundColor : MenuBackgroundColor, out vsColor);
            // GetVSSysColorEx returns a Win32 color value, which FromWin32 converts to a Color.
            colors.Add(ColorIndex.MenuBackground, ColorTranslator.FromWin32((int)vsColor));
            
            uiShell2.GetVSSysColorEx(HeaderTextColor, out vsColor);
            colors.Add(ColorIndex.MenuText, ColorTranslator.FromWin32((int)vsColor));

            uiShell2.GetVSSysColorEx(GrayTextColor, out vsColor);
            colors.Add(ColorIndex.UneditableControls, ColorTranslator.FromWin32((int)vsColor));
            
            uiShell2.GetVSSysColorEx(CommandBarTextColor, out vsColor);
            colors.Add(ColorIndex.CommandBarText, ColorTranslator.FromWin32((int)vsColor));
            // Main menu text reuses the command bar text color read just above.
            colors.Add(ColorIndex.MainMenuText, ColorTranslator.FromWin32((int)vsColor));
            colors.Add(ColorIndex.DocumentBackground, GetDocumentBackgroundColor());
            // GetColor reads the palette in use, not the dictionary being filled.
            colors.Add(ColorIndex.SplitterHotBackground, GetColor(ColorIndex.MenuBackground));

            // uiShell5 is null when themed colors are off or the service does not implement
            // IVsUIShell5. Then the tree view background follows the document background and the
            // selection uses the fixed RGB value 51, 153, 255.
            if (uiShell5 == null)
            {
                colors.Add(ColorIndex.TreeViewItemBackground, GetDocumentBackgroundColor());
                colors.Add(ColorIndex.TreeViewItemSelectedBackground, Color.FromArgb(0x33, 0x99, 0xff));
            }
            else
            {
                colors.Add(ColorIndex.TreeViewItemBackground, GetBackgroundColor(uiShell5, TreeViewColors.Category, TreeViewColors.Background));
                colors.Add(ColorIndex.TreeViewItemSelectedBackground, GetBackgroundColor(uiShell5, TreeViewColors.Category, TreeViewColors.SelectedItemActive));
            }
        }

        private Color GetBackgroundColor(IVsUIShell5 uiShell5, Guid colorCategory, string colorName)
        {
            int definitionColor = (int)uiShell5.GetThemedColor(ref colorCategory, colorName, (uint)__THEMEDCOLORTYPE.TCT_Background);
            // The themed value is stored as ABGR. For example, 0xFF3399FF becomes A=FF, R=FF,
            // G=99, B=33.
            return Color.FromArgb((definitionColor >> 24) & 0xff, definitionColor & 0xff, (definitionColor >> 8) & 0xff, (definitionColor >> 16) & 0xff);
        }

        /// <summary>
        /// Uses the same byte reordering as GetBackgroundColor but requests the foreground
        /// component of the themed color.
        /// </summary>
        private Color GetForegroundColor(IVsUIShell5 uiShell5, Guid colorCategory, string colorName)
        {
            int definitionColor = (int)uiShell5.GetThemedColor(ref colorCategory, colorName, (uint)__THEMEDCOLORTYPE.TCT_Foreground);
            return Color.FromArgb((definitionColor >> 24) & 0xff, definitionColor & 0xff, (definitionColor >> 8) & 0xff, (definitionColor >> 16) & 0xff);
        }

        /// <summary>
        /// Category GUID and color names passed to GetThemedColor. SetColors reads Background and
        /// SelectedItemActive from this group.
        /// </summary>
        static class TreeViewColors
        {
            internal static readonly Guid Category = new Guid("92ecf08e-8b13-4cf4-99e9-ae2692382185");
            internal const string Background = "Background";
            internal const string SelectedItemActive = "SelectedItemActive";
            internal const string SelectedItemInactive = "SelectedItemInactive";
        }

        static class HeaderColors
        {
            public static readonly Guid Category = new Guid("4997f547-1379-456e-b985-2f413cdfa536");
            internal const string Default = "Default";
            internal const string Glyph = "Glyph";
        }

        static class EnvironmentColors
        {
            public static readonly Guid Category = new Guid("624ed9c3-bdfd-41fa-96c3-7c824ea32e3d");
            internal const string ControlOutline = "ControlOutline";
        }
    }
}
