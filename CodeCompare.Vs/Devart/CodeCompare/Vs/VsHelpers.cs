/*
 * Supplies small UI controls for the extension's windows, a background update check, and helpers
 * that open comparison documents. The split button paints its own checked highlight under the
 * normal toolbar rendering. The label and canvas are preconfigured controls, and the canvas lets
 * subscribers draw through a WPF-backed renderer. CheckUpdate reads its settings from the per-user
 * registry and starts a worker thread. The worker asks the update service for a release version,
 * then a beta version, and hands the outcome to a delegate run through SafeInvoker, which shows
 * the dialog and stores the last-check time. The document helpers open a moniker through the
 * shell, re-caption its frame and build numbered temp file paths.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Net;
using System.Globalization;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using System.Text;
using System.IO;
using System.Threading;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Devart.CodeCompare;
using Devart.Common;
using Devart.Common.IoC;

namespace Devart.CodeCompare.Vs
{
    #region CkeckableSplitButton
    /// <summary>
    /// ToolStripSplitButton has no checked state, so this class keeps its own; when CheckOnClick is
    /// set, clicking the button part toggles it, and OnPaint draws a checked highlight before the
    /// base rendering.
    /// </summary>
    class CkeckableSplitButton : ToolStripSplitButton
    {
        private bool btnChecked = false;
        private bool checkOnClick = false;

        public bool Checked
        {
            get
            {
                return btnChecked;
            }
            set
            {
                btnChecked = value;
                // Setting through the property repaints at once, whereas the click toggle below
                // writes the field directly without calling Invalidate.
                this.Invalidate();
            }
        }

        public bool CheckOnClick
        {
            get
            {
                return checkOnClick;
            }
            set
            {
                checkOnClick = value;
            }
        }

        protected override void OnButtonClick(EventArgs e)
        {
            base.OnButtonClick(e);
            // The toggle runs after base.OnButtonClick, so ButtonClick handlers still see the
            // state from before the click.
            if (checkOnClick)
                btnChecked = !btnChecked;
        }

        /// <summary>
        /// The highlight is painted first so that base.OnPaint draws the image and text on top of
        /// it.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (btnChecked)
            {
                bool useSystemColors = false;
                // Renderer is a non-public property of ToolStripItem, so it is read through
                // reflection.
                System.Reflection.PropertyInfo PI = this.GetType().GetProperty("Renderer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                ToolStripRenderer renderer = (ToolStripRenderer)PI.GetValue(this, null);
                
                // UseSystemColors is looked up on the renderer's runtime type; if that type has no
                // such non-public property, PI is null and the professional-color branch is used.
                PI = renderer.GetType().GetProperty("UseSystemColors", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                if (PI != null)
                    useSystemColors = (bool)PI.GetValue(renderer, null);
                
                // Only ButtonBounds is passed, so the highlight covers the button part and not the
                // drop-down arrow.
                RenderCheckBackground(new ToolStripItemImageRenderEventArgs(e.Graphics, this, this.ButtonBounds), useSystemColors);
            }

            base.OnPaint(e);
        }

        /// <summary>
        /// Colors come from a new ToolStripProfessionalRenderer's color table rather than from the
        /// active renderer. The professional branch fills the button with a check background and
        /// draws a selected-border outline. The system-color branch fills it with a highlight color
        /// and outlines it with the system highlight pen.
        /// </summary>
        private void RenderCheckBackground(ToolStripItemImageRenderEventArgs e, bool useSystemColors)
        {
            ToolStripProfessionalRenderer renderer = new ToolStripProfessionalRenderer();
            Rectangle imageRectangle = e.ImageRectangle;
            Graphics graphics = e.Graphics;

            if (!useSystemColors)
            {
                Color backGroundToUse = e.Item.Selected ? renderer.ColorTable.CheckSelectedBackground : Color.Transparent;
                // Pressed overrides selected. When Selected and Pressed are both true the fill is
                // CheckPressedBackground, and when neither is true the fill is Transparent, so
                // only the border shows.
                backGroundToUse = e.Item.Pressed ? renderer.ColorTable.CheckPressedBackground : backGroundToUse;
                using (Brush brush = new SolidBrush((Color)backGroundToUse))
                {
                    graphics.FillRectangle(brush, imageRectangle);
                }

                using (Pen pen = new Pen(renderer.ColorTable.ButtonSelectedBorder))
                {
                    // DrawRectangle covers Width+1 by Height+1 pixels, so the height is reduced by
                    // one to keep the bottom edge inside the bounds; the width is not reduced.
                    graphics.DrawRectangle(pen, imageRectangle.X, imageRectangle.Y, imageRectangle.Width, imageRectangle.Height - 1);
                }
            }
            else
            {
                if (e.Item.Pressed)   
                {
                    // A zero-width or zero-height rectangle gets no fill, but the outline below is
                    // still drawn.
                    if ((imageRectangle.Width != 0) && (imageRectangle.Height != 0))
                    {
                        using (Brush brush = new SolidBrush(renderer.ColorTable.ButtonPressedHighlight))
                        {
                            graphics.FillRectangle(brush, imageRectangle);
                        }
                    }
                }
                else if ((imageRectangle.Width != 0) && (imageRectangle.Height != 0))
                {
                    using (Brush brush = new SolidBrush(renderer.ColorTable.ButtonSelectedHighlight))
                    {
                        graphics.FillRectangle(brush, imageRectangle);
                    }
                }

                graphics.DrawRectangle(SystemPens.Highlight, imageRectangle.X, imageRectangle.Y, imageRectangle.Width, imageRectangle.Height);
            }
        }
    }
    #endregion

    #region EmptyLabel
    /// <summary>
    /// The label is anchored on all four sides, so it stretches with its parent, and AutoSize is
    /// off, so the size set by the host is kept; it shows fixed placeholder text at top center.
    /// </summary>
    class EmptyLabel : Label
    {
        public EmptyLabel()
        {
            TextAlign = System.Drawing.ContentAlignment.TopCenter;

            Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            AutoSize = false;
            FlatStyle = FlatStyle.Flat;
            Text = "There are no items to show for the selected document.";
        }
    }
    #endregion

    #region RenderCanvas
    
    /// <summary>
    /// WPF canvas that clips drawing to its bounds and draws edges aliased. During WPF's render
    /// pass, each OnRender hands Render subscribers a WpfEditorRenderer wrapping the current
    /// DrawingContext.
    /// </summary>
    class RenderCanvas : System.Windows.Controls.Canvas
    {
        public RenderCanvas()
        {
            ClipToBounds = true;
            System.Windows.Media.RenderOptions.SetEdgeMode(this, System.Windows.Media.EdgeMode.Aliased);
        }
        
        public event RenderEventHandler Render;

        protected override void OnRender(System.Windows.Media.DrawingContext dc)
        {
            base.OnRender(dc);
            // With no subscribers only the base rendering happens.
            if (Render != null)
            Render(this, new RenderEventArgs(new WpfEditorRenderer(this, dc)));
        }
    }
    #endregion

    #region VsUpdater

    /// <summary>
    /// Runs at most one update check at a time. An automatic check happens once per process and at
    /// most once every seven days, while a manual check bypasses both limits. All settings and the
    /// product id live under the per-user product registry key.
    /// </summary>
    static class VsUpdater
    {
        /// <summary>
        /// State handed to the worker thread; ProductId is loaded from or created in the registry
        /// on first read.
        /// </summary>
        private class UpdateInputParams
        {
            public IProductInfo ProductInfo { get; set; }
            public bool Manual { get; set; }

            private string productId;
            public string ProductId
            {
                get
                {
                    // A null value name makes GetRegistryValue read the key's default (unnamed)
                    // value, which holds the product id.
                    if (string.IsNullOrEmpty(productId))
                    {
                        string valueStr = GetRegistryValue(ProductPaths.RegistryKey, null) as string;
                        if (!string.IsNullOrEmpty(valueStr))
                            productId = valueStr.ToString();
                    }
                    // When nothing is stored, a new GUID in "N" form (32 hex digits, no hyphens)
                    // is written to the registry and cached in the field, so later checks send the
                    // same id.
                    if (string.IsNullOrEmpty(productId))
                        ProductId = productId = Guid.NewGuid().ToString("N");

                    return productId;
                }
                // The setter only writes the registry; the getter assigns the field itself in the
                // same chained assignment.
                private set
                {
                    SetRegistryValue(ProductPaths.RegistryKey, null, value);
                }
            }
        }
        private class UpdateOutputParams
        {
            public UpdateOutputParams(Version newVersion, bool isBeta, bool showDialog, Exception exception)
            {
                NewVersion = newVersion;
                IsBeta = isBeta;
                ShowDialog = showDialog;
                Exception = exception;
            }

            public Version NewVersion { get; private set; }
            public bool IsBeta { get; private set; }
            public bool ShowDialog { get; private set; }
            public Exception Exception { get; private set; }
        }

        /// <summary>
        /// Worker of the check in progress; the UI callback clears it once the outcome has been
        /// handled.
        /// </summary>
        static Thread currentUpdateCheckerThread;
        /// <summary>
        /// Set by the first call that gets past the opening test, so further automatic calls in
        /// this process return at once while manual calls still run.
        /// </summary>
        static bool _alreadyChecked = false;

        /// <summary>
        /// A missing value means true, while a stored value that bool.TryParse cannot read yields
        /// false, because TryParse sets its out argument to false on failure.
        /// </summary>
        public static bool AutoUpdateCheck
        {
            get
            {
                bool autoUpdateCheck = true;
                object autoupdateCheckObj = GetRegistryValue(ProductPaths.RegistryKey, "VSAutoUpdateCheck");
                if (autoupdateCheckObj != null)
                    bool.TryParse(autoupdateCheckObj.ToString(), out autoUpdateCheck);
                return autoUpdateCheck;
            }
            set
            {
                // RegistryKey.SetValue stores a bool as its ToString text, "True" or "False",
                // which the getter parses back.
                SetRegistryValue(ProductPaths.RegistryKey, "VSAutoUpdateCheck", value);
            }
        }
        /// <summary>
        /// Kept under an Updates subkey as invariant-culture text; a missing or unreadable value
        /// yields DateTime.MinValue, so the seven-day test then lets a check through.
        /// </summary>
        private static DateTime LastCheckUpdates
        {
            get
            {
                DateTime lastCheckTime = DateTime.MinValue;
                object valueObj = GetRegistryValue(ProductPaths.RegistryKey + "\\Updates", "LastCheckUpdates");
                if (valueObj != null)
                    DateTime.TryParse(valueObj.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out lastCheckTime);
                return lastCheckTime;
            }
            set
            {
                // The invariant "G" format writes month/day/year with seconds, the same form the
                // getter parses with InvariantCulture.
                SetRegistryValue(ProductPaths.RegistryKey + "\\Updates", "LastCheckUpdates", value.ToString("G", CultureInfo.InvariantCulture));
            }
        }

        public static void CheckUpdate()
        {
            CheckUpdate(false);
        }

        /// <summary>
        /// An automatic call passes only if this process has not checked yet, checking is enabled
        /// and more than seven days have passed; a manual call skips all three tests.
        /// </summary>
        public static void CheckUpdate(bool manual)
        {
            if (!manual && (_alreadyChecked || !AutoUpdateCheck))
                return;

            // The flag is set before the product-info and seven-day tests, so a skipped automatic
            // check is not retried later in the session.
            _alreadyChecked = true;

            IProductInfo iProductInfo = GlobalServices.ProductInfo as IProductInfo;

            if (iProductInfo == null)
                return;
            // A check still in progress is aborted so the new one replaces it. This also happens
            // for an automatic call that then returns on the seven-day test.
            if (currentUpdateCheckerThread != null)
            {
                currentUpdateCheckerThread.Abort();
                currentUpdateCheckerThread = null;
            }

            try
            {
                // If the last check was 3 days ago, TotalDays is 3, which is not above 7, so the
                // call returns; 8 days proceeds, and MinValue gives a huge span, so it proceeds
                // too.
                if (!manual && (DateTime.Now - LastCheckUpdates).TotalDays <= 7)
                    return;

                currentUpdateCheckerThread = new Thread(UpdateCheckerThread);
                currentUpdateCheckerThread.SetApartmentState(ApartmentState.STA);
                currentUpdateCheckerThread.Name = "Update Checker";
                // As a background thread it does not keep the process alive at shutdown.
                currentUpdateCheckerThread.IsBackground = true;
                currentUpdateCheckerThread.Start(new UpdateInputParams() { ProductInfo = iProductInfo, Manual = manual });
            }
            catch (Exception ex)
            {
                VsOperationFailedProvider.HandleException(ex);
            }
        }

        /// <summary>
        /// Asks for a release version first and queries the beta channel only if none is newer. A
        /// found version always leads to a dialog; no version leads to a "no update" dialog only
        /// for manual checks. Any exception is forwarded, with a dialog allowed only when the check
        /// was manual.
        /// </summary>
        private static void UpdateCheckerThread(object param)
        {
            UpdateInputParams typedParam = param as UpdateInputParams;

            try
            {
                if (typedParam == null || typedParam.ProductInfo == null)
                    throw new ArgumentException("param");

                bool betaVersion = false;

                Version newVersion = GetNewVersionInternal(typedParam, false, typedParam.ProductInfo.Version);
                if (newVersion == null)
                {
                    newVersion = GetNewVersionInternal(typedParam, true, typedParam.ProductInfo.Version);
                    betaVersion = true;
                }

                if (newVersion != null)
                {
                    OnNewVersionAllowed(typedParam, newVersion, betaVersion, true, null);
                }
                else if (typedParam.Manual)
                {
                    OnNewVersionAllowed(typedParam, null, false, true, null);
                }
                else
                {
                    OnNewVersionAllowed(typedParam, null, false, false, null);
                }
            }
            catch (Exception ex)
            {
                // typedParam may be null here, so Manual is read only behind the null test.
                OnNewVersionAllowed(typedParam, null, false, typedParam != null && typedParam.Manual, ex);
            }
        }

        /// <summary>
        /// Runs on the worker thread and blocks on the network. It builds the query, downloads and
        /// parses the reply, then drops a version that is not newer than currentVersion.
        /// </summary>
        private static Version GetNewVersionInternal(UpdateInputParams typedParam, bool isBeta, Version currentVersion)
        {
            CodeCompareProductInfo codeCompareProductInfo = GlobalServices.ProductInfo as CodeCompareProductInfo;
            bool isTrial = (codeCompareProductInfo.CurrentLicense.LicenseType == LicenseType.Trial);

            string ideInfoData = "VS";
            // The IDE tag is "VSShell" when the edition text equals "ide standard" ignoring case;
            // otherwise it is "VS" followed by the text of GetVSVersion().
            if (string.Equals(VsUtils.GetVSEdition(), "ide standard", StringComparison.InvariantCultureIgnoreCase))
                ideInfoData += "Shell";
            else
                ideInfoData += VsUtils.GetVSVersion().ToString();

            // Composing URL
            StringBuilder sbUrl = new StringBuilder("https://www.vendor.example/fileupdatehandler.axd");
            // The query sends the product and edition short names, the beta and trial flags as 0
            // or 1, the installed version, the persistent product id and the IDE tag; the ide
            // parameter is sent empty.
            sbUrl.Append("?op=0");
            sbUrl.Append("&product=" + codeCompareProductInfo.GetString(ProductInfoString.ShortProductName));
            sbUrl.Append("&beta=" + (isBeta ? 1 : 0).ToString());
            sbUrl.Append("&ide=");
            sbUrl.Append("&edition=" + codeCompareProductInfo.GetString(ProductInfoString.ShortEditionName));
            sbUrl.Append("&trial=" + (isTrial ? 1 : 0).ToString());
            sbUrl.Append("&lang=en");
            sbUrl.Append("&userversion=" + codeCompareProductInfo.Version);
            sbUrl.Append("&cpid=" + typedParam.ProductId);
            sbUrl.Append("&cdata=" + ideInfoData);

            string resultString = string.Empty;
            using (WebClient wc = new WebClient())
            {
                    // DownloadString blocks until the reply arrives; a WebException propagates to
                    // the worker's catch, and its message is shown only for manual checks.
                    resultString = wc.DownloadString(new Uri(sbUrl.ToString()));
            }
            Version newVersion = null;
            if (!string.IsNullOrEmpty(resultString))
            {
                // Analyzing result code, reading new version
                newVersion = ParseResultString(resultString);
            }
            if (newVersion != null && newVersion <= currentVersion && !codeCompareProductInfo.AlwaysShowUpdate)
                newVersion = null;
            return newVersion;
        }

        private static Version ParseResultString(string resultString)
        {
            string[] resultData = resultString.Split(';');
            if (resultData.Length >= 2)
            {
                // Analyze result code
                int resultCode = -1;

                // A non-numeric code leaves resultCode at -1, so the reply yields no version.
                try { resultCode = Convert.ToInt32(resultData[0].Substring(2)); }
                catch (FormatException) { }

                if (resultCode == 0)
                {
                    // Get build number
                    string buildData = resultData[1];
                    try { return ParseVersion(buildData.Substring(2)); }
                    catch { }
                }
            }
            return null;
        }

        /// <summary>
        /// Wraps the outcome in UpdateOutputParams and runs the delegate through SafeInvoker.
        /// Without a WPF main window the delegate does nothing, so neither the timestamp nor the
        /// thread field changes.
        /// </summary>
        private static void OnNewVersionAllowed(UpdateInputParams inputParams, Version newVersion, bool isBeta, bool showDialog, Exception exception)
        {
            SafeInvoker.Invoke((Action<UpdateOutputParams>)
                delegate(UpdateOutputParams param)
                {
                    System.Windows.Window ownerWindow = System.Windows.Application.Current.MainWindow;
                    if (ownerWindow != null)
                    {
                        try
                        {
                            // The timestamp is written for every outcome, errors included, so a
                            // failed automatic check also waits seven days before the next
                            // attempt.
                            LastCheckUpdates = DateTime.Now;
                            if (exception != null)
                            {
                                // Network errors show their message in the updater window only
                                // when a dialog is allowed; any other exception goes to the
                                // general handler whatever the mode.
                                if (exception is WebException)
                                {
                                    if (showDialog)
                                        new UpdaterWindow(ownerWindow, exception.Message).ShowDialog();
                                }
                                else
                                    VsOperationFailedProvider.HandleException(exception);
                            }
                            else if (showDialog)
                            {
                                // A null version tells the window there is no update, and IsBeta
                                // is forced false then; the download link opens only if a version
                                // was offered and the dialog returned true.
                                var result = new UpdaterWindow(ownerWindow, param.NewVersion, param.NewVersion == null ? false : param.IsBeta).ShowDialog();
                                if (param.NewVersion != null && (result.HasValue && result.Value))
                                {
                                    MiscUtils.OpenLink(VsInfoHelper.ProductDownloadLink);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            VsOperationFailedProvider.HandleException(ex);
                        }
                        finally
                        {
                            // Cleared in finally, so the next CheckUpdate does not abort a thread
                            // that has already finished.
                            currentUpdateCheckerThread = null;
                        }
                    }
                }, new UpdateOutputParams(newVersion, isBeta, showDialog, exception));
        }

        /// <summary>
        /// Accepts two to four dot-separated integers, with missing parts set to 0 rather than left
        /// undefined as Version.Parse does. For "5.1.2" the first dot is at index 1, giving major
        /// "5"; minor is Substring(2,1) = "1"; no dot follows, so build is "2" and revision is 0,
        /// giving 5.1.2.0. "5" and "5.1.2.3.4" throw.
        /// </summary>
        private static Version ParseVersion(string input)
        {
            if (string.IsNullOrEmpty(input))
                throw new ArgumentNullException("input");

            int major = 0;
            int minor = 0;
            int build = 0;
            int revision = 0;
            int comma;

            int startPos = 0;
            comma = input.IndexOf('.', startPos);
            if (comma == -1)
                throw new ArgumentException("input has fewer than two or more than four version components.");
            // startPos is 0 here, so the dot index equals the length of the major part.
            major = int.Parse(input.Substring(startPos, comma));
            startPos = comma + 1;

            comma = input.IndexOf('.', startPos);
            minor = int.Parse(input.Substring(startPos, comma != -1 ? comma - startPos : input.Length - startPos));

            if (comma != -1)
            {
                startPos = comma + 1;

                comma = input.IndexOf('.', startPos);
                build = int.Parse(input.Substring(startPos, comma != -1 ? comma - startPos : input.Length - startPos));

                if (comma != -1)
                {
                    startPos = comma + 1;

                    if (input.IndexOf('.', startPos) != -1)
                        throw new ArgumentException("input has fewer than two or more than four version components.");

                    revision = int.Parse(input.Substring(startPos));
                }
            }

            return new Version(major, minor, build, revision);
        }

        /// <summary>
        /// Opens the HKCU key read-only and creates it if it is missing. It returns the value, or
        /// null when the value is absent or any error occurs; a null valueName reads the default
        /// value.
        /// </summary>
        private static object GetRegistryValue(string path, string valueName)
        {
            Microsoft.Win32.RegistryKey rk = null;
            try
            {
                rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(path, false);
                if (rk == null)
                    rk = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(path);
                // The finally block still closes the key after this return.
                return rk.GetValue(valueName);
            }
            catch
            {
            }
            finally
            {
                if (rk != null)
                    rk.Close();
            }
            return null;
        }

        /// <summary>
        /// Opens the key writable, creating it if needed; any error is swallowed, so a failed write
        /// leaves the old setting with no report.
        /// </summary>
        private static void SetRegistryValue(string path, string valueName, object value)
        {
            Microsoft.Win32.RegistryKey rk = null;
            try
            {
                rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(path, true);
                if (rk == null)
                    rk = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(path);
                rk.SetValue(valueName, value);
            }
            catch
            {
            }
            finally
            {
                if (rk != null)
                    rk.Close();
            }
        }
    }
    #endregion VsUpdater

    public class NotSupportedEditorException : Exception
    {
        public NotSupportedEditorException(string message)
            : base(message)
        {
        }
    }

    public static class VsCreateActionUtils
    {
        /// <summary>
        /// Opens the moniker through the shell's project-aware open. On success it hides the item's
        /// name prefix, captions the frame from the hosted pane and shows it; if the open fails,
        /// nothing else happens.
        /// </summary>
        public static void InstantiateDiffDoc(string docMoniker)
        {
            IocServiceProvider serviceProvider = GlobalServices.ServiceProvider;
            IVsUIHierarchy uiHierarchy = null;
            uint itemid;
            Guid logicalView = VSConstants.LOGVIEWID_Primary;
            Microsoft.VisualStudio.OLE.Interop.IServiceProvider oleServiceProvider;
            IVsUIShellOpenDocument uiShellOpenDocument = serviceProvider.GetService(typeof(SVsUIShellOpenDocument)) as IVsUIShellOpenDocument;
            IVsWindowFrame windowFrame;

            if (ErrorHandler.Succeeded(uiShellOpenDocument.OpenDocumentViaProject(docMoniker, ref logicalView,
                out oleServiceProvider, out uiHierarchy, out itemid, out windowFrame)))
            {
                // Hide file name prefix in item caption.
                VsDocumentUtils.SetUIHierarchyOnlyItemCaptionShowing(uiHierarchy, itemid, true);

                // Set document name, prefixed with current compare mode text.
                string caption = string.Empty;
                VsFileCompareWindowPane windowPane = VsDocumentUtils.GetDocumentView<VsFileCompareWindowPane>(windowFrame);
                if (windowPane != null)
                {
                    caption = windowPane.DocumentName;
                    // A file pane whose DocumentName is "a.cs vs b.cs" gets the file-compare label
                    // followed by " - a.cs vs b.cs"; an empty name falls through to the default
                    // below.
                    if (!string.IsNullOrEmpty(caption))
                        caption = string.Format("Code Compare - {0}", caption);
                }
                else
                {
                    VsFolderCompareWindowPane folderCompare = VsDocumentUtils.GetDocumentView<VsFolderCompareWindowPane>(windowFrame);
                    if (folderCompare != null)
                    {
                        caption = folderCompare.DocumentName;
                        if (!string.IsNullOrEmpty(caption))
                            caption = string.Format("Folder Compare - {0}", caption);
                    }
                }
                // default text
                if (string.IsNullOrEmpty(caption))
                    caption = Path.GetFileNameWithoutExtension(docMoniker);

                VsDocumentUtils.SetUIHierarchyCaption(uiHierarchy, itemid, caption, true);

                windowFrame.Show();
            }
        }

        /// <summary>
        /// Builds a numbered name in the temp folder and advances the caller's counter. With
        /// baseName "Diff", counter 1 and ".txt", the first call gives "Diff.txt" and sets the
        /// counter to 2; the next gives "Diff 2.txt" and sets it to 3. The file's existence is not
        /// checked.
        /// </summary>
        public static string GetDefaultDiffName(string baseName, ref int diffCounter, string extension)
        {
            string fileName = string.Empty;
            string counterStr = string.Empty;

            if (diffCounter > 1)
                counterStr = " " + diffCounter.ToString();

            fileName = baseName + counterStr + extension;
            diffCounter++;

            return Path.Combine(Path.GetTempPath(), fileName);
        }
    }
}
