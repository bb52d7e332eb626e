/*
 * Base WinForms control for a comparison document window hosted in Visual Studio. It implements
 * the window-pane, document-data and file-format interfaces mostly as fixed results, so the shell
 * can treat it as a document. It keeps the status bar text and a shared animated icon in step with
 * the derived pane's Status and InProgress values, and refreshes them when the shell leaves edit
 * mode. The constructor registers for shell property events and may add a background-colored
 * placeholder panel. ClosePane undoes the registration and disposes the service provider. Derived
 * classes supply the document name, the site and the dirty and save handling.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Devart.Common;
using Devart.Common.IoC;
using Devart.Shell.Compare;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.CodeCompare.Vs
{
    abstract class VsCompareWindowPane : UserControl, IVsWindowPane, IVsPersistDocData, IPersistFileFormat, IVsStatusbarUser, IVsShellPropertyEvents
    {
        /// <summary>
        /// Shell property id checked in OnShellPropertyChange; a false value there means the shell
        /// has left edit mode.
        /// </summary>
        const int VSSPROPID_IsInEditMode = -9058;

        readonly IocServiceProvider serviceProvider;
        /// <summary>
        /// Loaded once per process from an embedded resource whose folder name depends on
        /// VsUtils.GetResourcesSuffix.
        /// </summary>
        static readonly Bitmap compareAnimation = (Bitmap)Image.FromStream(
                Assembly.GetExecutingAssembly().GetManifestResourceStream(
                    string.Format("Resources._{0}.CompareAnimation.png", VsUtils.GetResourcesSuffix())));
        /// <summary>
        /// Static, so all panes share one status bar animation; a non-null value means the
        /// animation is running.
        /// </summary>
        static object compareAnimationHandle;
        // The bitmap behind compareAnimationHandle, deleted when the animation stops (the status
        // bar may hand the variant back under another type).
        static IntPtr compareAnimationBitmap;
        IVsStatusbar statusBar;

        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteObject(IntPtr hObject);

        IVsShell vsShell;
        uint pdwCookie;
        Panel tempPanel;

        public VsCompareWindowPane(IocServiceProvider packageProvider)
        {
            // A child provider built on the package's provider; ClosePane disposes this child.
            serviceProvider = new IocServiceProvider(packageProvider);

            statusBar = ServiceProvider.GetService(typeof(SVsStatusbar)) as IVsStatusbar;

            vsShell = serviceProvider.GetService(typeof(SVsShell)) as IVsShell;
            // The cookie is kept for ClosePane, which unregisters with it.
            vsShell.AdviseShellPropertyChanges(this, out pdwCookie);

            // The placeholder panel fills the control with the theme background until
            // RemoveTempPanel is called; without a ColorProvider no panel is created.
            if (packageProvider.CanResolve(typeof(ColorProvider)))
            {
                ColorProvider colorProvider = packageProvider.Resolve<ColorProvider>();

                tempPanel = new Panel();
                tempPanel.Dock = DockStyle.Fill;
                tempPanel.BackColor = colorProvider.GetColor(ColorIndex.Background);
                Controls.Add(tempPanel);
            }
        }

        /// <summary>
        /// Raised first in ClosePane, before the status bar reset, the unregistration and the
        /// disposal of services.
        /// </summary>
        public event EventHandler PaneClosing;

        public IActionService ActionService
        {
            get { return ServiceProvider.Resolve<IActionService>(); }
        }

        public abstract string DocumentName { get; }

        protected IocServiceProvider ServiceProvider
        {
            get { return serviceProvider; }
        }

        protected virtual string Status
        {
            get { return "Ready"; }
        }

        protected virtual bool InProgress
        {
            get { return false; }
        }

        protected virtual void UpdateVisuals()
        {
        }

        protected void RemoveTempPanel()
        {
            if (tempPanel != null)
            {
                tempPanel.Dispose();
                tempPanel = null;
            }
        }

        public virtual int ClosePane()
        {
            if (PaneClosing != null)
                PaneClosing(this, EventArgs.Empty);

            // The status bar is reset to Ready only when the active frame is not a file comparison
            // frame or one of its children, so that frame's status is left in place.
            var activeFrame = GlobalServices.ServiceProvider.Resolve<VsSelectionObserver>().ActiveFrame;
            if (!VsDocumentUtils.IsFileCompareOrChildFrame(activeFrame))
                SetInfo("Ready", false);
            vsShell.UnadviseShellPropertyChanges(pdwCookie);
            ServiceProvider.Dispose();
            return VSConstants.S_OK;
        }

        #region IVsWindowPane Members
        /// <summary>
        /// Returns this control's own handle as the pane window and reparents it under the shell's
        /// window; the position and size arguments are not used.
        /// </summary>
        public int CreatePaneWindow(IntPtr hwndParent, int x, int y, int cx, int cy, out IntPtr hwnd)
        {
            hwnd = Handle;
            UnsafeNativeMethods.SetParent(Handle, hwndParent);
            return VSConstants.S_OK;
        }
        public int GetDefaultSize(SIZE[] pSize)
        {
            return VSConstants.E_NOTIMPL;
        }
        public int LoadViewState(IStream pStream)
        {
            return VSConstants.E_NOTIMPL;
        }
        public int SaveViewState(IStream pStream)
        {
            return VSConstants.E_NOTIMPL;
        }
        public int TranslateAccelerator(MSG[] lpmsg)
        {
            return VSConstants.E_NOTIMPL;
        }
        #endregion

        #region IVsPersistDocData Members
        /// <summary>
        /// Document-data calls are accepted without action, reporting not reloadable and not
        /// read-only; saving and dirty state come from the abstract members.
        /// </summary>
        public int LoadDocData(string pszMkDocument)
        {
            return VSConstants.S_OK;
        }
        public int SetUntitledDocPath(string pszDocDataPath)
        {
            return VSConstants.S_OK;
        }
        public int GetGuidEditorType(out Guid pClassID)
        {
            pClassID = Guid.Empty;
            return VSConstants.S_OK;
        }
        public int Close()
        {
            return VSConstants.S_OK;
        }
        public int IsDocDataReloadable(out int pfReloadable)
        {
            pfReloadable = 0;
            return VSConstants.S_OK;
        }
        public int ReloadDocData(uint grfFlags)
        {
            return VSConstants.S_OK;
        }
        public int RenameDocData(uint grfAttribs, IVsHierarchy pHierNew, uint itemidNew, string pszMkDocumentNew)
        {
            return VSConstants.S_OK;
        }
        public int OnRegisterDocData(uint docCookie, IVsHierarchy pHierNew, uint itemidNew)
        {
            return VSConstants.S_OK;
        }
        public int IsDocDataReadOnly(out int pfReadOnly)
        {
            pfReadOnly = 0;
            return VSConstants.S_OK;
        }
        public int SetDocDataReadOnly(int fReadOnly)
        {
            return VSConstants.S_OK;
        }
        public int SetDocDataDirty(int fDirty)
        {
            return VSConstants.S_OK;
        }
        public abstract int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp);
        public abstract int IsDocDataDirty(out int pfIsDirty);
        public abstract int SaveDocData(VSSAVEFLAGS dwSave, out string pbstrMkDocumentNew, out int pfSaveCanceled);

        string UpdateRDTMoniker()
        {
            return null;
        }
        #endregion

        #region IPersistFileFormat Members
        /// <summary>
        /// Of these members only Save, SaveCompleted and GetCurFile report success, and GetCurFile
        /// gives an empty file name.
        /// </summary>
        public int GetClassID(out Guid pClassID)
        {
            pClassID = Guid.Empty;
            return VSConstants.E_NOTIMPL;
        }
        public int InitNew(uint nFormatIndex)
        {
            return VSConstants.E_NOTIMPL;
        }
        int IPersistFileFormat.Load(string pszFilename, uint grfMode, int fReadOnly)
        {
            return VSConstants.E_NOTIMPL;
        }
        public int Save(string pszFilename, int fRemember, uint nFormatIndex)
        {
            return VSConstants.S_OK;
        }
        public int SaveCompleted(string pszFilename)
        {
            return VSConstants.S_OK;
        }
        public int GetCurFile(out string ppszFilename, out uint pnFormatIndex)
        {
            ppszFilename = string.Empty;
            pnFormatIndex = 0;
            return VSConstants.S_OK;
        }
        public int GetFormatList(out string ppszFormatList)
        {
            ppszFormatList = string.Empty;
            return VSConstants.E_NOTIMPL;
        }
        public abstract int IsDirty(out int pfIsDirty);
        #endregion

        #region IVsStatusBar
        /// <summary>
        /// Called by the shell through IVsStatusbarUser and by OnShellPropertyChange; it takes the
        /// derived pane's current Status and InProgress.
        /// </summary>
        public int SetInfo()
        {
            return SetInfo(Status, InProgress);
        }

        int SetInfo(string status, bool inProgress)
        {
            int frozen;
            // While the status bar is frozen nothing changes, including the animation state.
            statusBar.IsFrozen(out frozen);
            if (frozen != 0)
                return VSConstants.S_OK;

            statusBar.SetText(status);
            // Acts only when the running state differs from inProgress. A null handle with
            // inProgress true starts the animation, and a set handle with inProgress false stops
            // it. The other two cases change nothing, so a second bitmap is not created while one
            // is running.
            if (compareAnimationHandle != null != inProgress)
            {
                if (inProgress)
                {
                    // A new GDI bitmap is made on each start and deleted on each stop through the
                    // saved IntPtr.
                    compareAnimationBitmap = compareAnimation.GetHbitmap();
                    compareAnimationHandle = compareAnimationBitmap;
                    statusBar.Animation(1, ref compareAnimationHandle);
                }
                else
                {
                    statusBar.Animation(0, ref compareAnimationHandle);
                    DeleteObject(compareAnimationBitmap);
                    compareAnimationHandle = null;
                }
            }
            return VSConstants.S_OK;
        }
        #endregion

        #region IVsShellPropertyEvents
        public int OnShellPropertyChange(int propid, object var)
        {
            // The value is unboxed as bool, so for this property the variant must hold a bool.
            if (propid == VSSPROPID_IsInEditMode && !(bool)var)
            {
                SetInfo();
                UpdateVisuals();
            }
            return VSConstants.S_OK;
        }
        #endregion
    }
}
