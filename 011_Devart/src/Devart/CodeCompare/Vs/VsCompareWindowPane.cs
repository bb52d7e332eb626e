/*
 * Abstract Windows Forms control that serves as a Visual Studio document window pane for compare
 * views. The constructor wraps the item's service provider in its own IocServiceProvider, gets the
 * status bar and shell services, and subscribes to shell property changes. If a ColorProvider can
 * be resolved, it also fills the pane with a base-colour panel until a subclass calls
 * DisposeContentPanel. When shell property -9058 turns false, the pane refreshes the status bar
 * and calls the OnPaneReady hook. ClosePane raises the closed callbacks, resets the status bar,
 * unsubscribes and disposes the provider. The persistence members are stubs, except for the dirty
 * checks and saving, which subclasses supply.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System;
using Devart.Common;
using Devart.Common.IoC;
using Devart.Shell.Compare;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Devart.CodeCompare.Vs
{
  abstract class VsCompareWindowPane : UserControl, IVsWindowPane, IPersist, IPersistFileFormat, IVsPersistDocData, IVsStatusbarUser, IVsShellPropertyEvents {
    /// <summary>
    /// Loaded once per process from an embedded resource whose name includes
    /// VsUtils.GetResourcesSuffix(), and shared by every pane.
    /// </summary>
    static readonly Bitmap imageAnimation = (Bitmap)Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream(string.Format($"Devart.CodeCompare.Vs.{VsUtils.GetResourcesSuffix()}.mainwindow_animation.bmp")));
    /// <summary>
    /// Non-null exactly while the animation is shown. It is static, like the status bar it drives,
    /// so all panes share one animation state.
    /// </summary>
    static object imageHandle;
    // The bitmap behind imageHandle, deleted when the animation stops (the status bar may hand
    // the variant back under another type).
    static IntPtr imageBitmap;

    [System.Runtime.InteropServices.DllImport("gdi32.dll")]
    private static extern bool DeleteObject(IntPtr hObject);
    /// <summary>
    /// A child provider owned by this pane and disposed in ClosePane.
    /// </summary>
    readonly IocServiceProvider serviceProvider;
    IVsStatusbar statusBar;
    IVsShell vsShell;
    /// <summary>
    /// Filled by AdviseShellPropertyChanges; ClosePane needs it to unsubscribe.
    /// </summary>
    uint cookie;
    Panel panelOfDefaultColor;
    EventHandler closedPaneCallback;

    /// <summary>
    /// Adds without a lock: it combines the delegate it last read and publishes the result only if
    /// the field still holds that delegate. Otherwise it retries with the value another thread
    /// stored, so concurrent adds cannot drop a subscriber.
    /// </summary>
    public void AddClosed(EventHandler callback) {
      EventHandler handler = closedPaneCallback;
      EventHandler oldHandler;
      do {
        oldHandler = handler;
        EventHandler newHandler = (EventHandler)Delegate.Combine(oldHandler, callback);
        handler = Interlocked.CompareExchange(ref closedPaneCallback, newHandler, oldHandler);
      } while ((object)handler != oldHandler);
    }

    /// <summary>
    /// The same compare-and-swap loop as AddClosed, for removal; removing a callback that was never
    /// added leaves the list unchanged.
    /// </summary>
    public void RemoveClosed(EventHandler callback) {
      EventHandler handler = closedPaneCallback;
      EventHandler oldHandler;
      do {
        oldHandler = handler;
        EventHandler newHandler = (EventHandler)Delegate.Remove(oldHandler, callback);
        handler = Interlocked.CompareExchange(ref closedPaneCallback, newHandler, oldHandler);
      } while ((object)handler != oldHandler);
    }

    public IActionService GetActionService() { //-V3118
      return serviceProvider.Resolve<IActionService>();
    }

    protected IocServiceProvider GetServiceProvider() {
      return serviceProvider;
    }

    public VsCompareWindowPane(IocServiceProvider itemServiceProvider) {
      serviceProvider = new IocServiceProvider(itemServiceProvider);

      statusBar = GetServiceProvider().GetService(typeof(SVsStatusbar)) as IVsStatusbar;
      vsShell = serviceProvider.GetService(typeof(SVsShell)) as IVsShell;
      vsShell.AdviseShellPropertyChanges(this, out cookie);

      // The colour comes from the item's provider rather than the wrapped one, and the filling
      // panel is created only when a ColorProvider is registered.
      if (itemServiceProvider.CanResolve(typeof(ColorProvider))) {
        ColorProvider colorProvider = itemServiceProvider.Resolve<ColorProvider>(); //-V3118 //-V3061 //-V3118

        panelOfDefaultColor = new Panel();
        panelOfDefaultColor.Dock = DockStyle.Fill;
        panelOfDefaultColor.BackColor = colorProvider.GetColor(ColorIndex.Base);

        Controls.Add(panelOfDefaultColor);
      }
    }

    public abstract string GetDocumentName();

    protected virtual string GetStatusText() {
      return "Untitled";
    }

    protected virtual bool IsStatusAnimated() {
      return false;
    }
    
    public abstract int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider);

    protected virtual void OnPaneReady() { }

    /// <summary>
    /// Sets the field to null after disposing, so later calls do nothing.
    /// </summary>
    protected void DisposeContentPanel() {
      if (panelOfDefaultColor != null) {
        panelOfDefaultColor.Dispose();
        panelOfDefaultColor = null;
      }
    }

    /// <summary>
    /// Callbacks run first, while the service provider is still alive. The status text is reset
    /// only when the active frame is not a compare frame, so another compare pane's text is kept.
    /// Disposal comes last.
    /// </summary>
    public virtual int ClosePane() {
      if (closedPaneCallback != null) {
        closedPaneCallback(this, EventArgs.Empty);
      }

      if (!VsDocumentUtils.IsAnyCompareFrame(GlobalServices.ServiceProvider.Resolve<ActiveFrameProvider>().GetActiveWindowFrame())) {
        Message("Untitled", false); //-V3118
      }
      vsShell.UnadviseShellPropertyChanges(cookie);
      GetServiceProvider().Dispose();
      return VSConstants.S_OK;
    }

    /// <summary>
    /// Reparents the control's own handle under the host window; the position and size arguments
    /// are ignored.
    /// </summary>
    public int CreatePaneWindow(IntPtr hwndParent, int x, int y, int cx, int cy, out IntPtr hwnd) {
      hwnd = Handle;
      UnsafeNativeMethods.SetParent(Handle, hwndParent);
      return VSConstants.S_OK;
    }

    public int GetDefaultSize(SIZE[] pSize) {
      return VSConstants.E_NOTIMPL;
    }

    public int LoadViewState(Microsoft.VisualStudio.OLE.Interop.IStream pstm) {
      return VSConstants.E_NOTIMPL;
    }

    public int SaveViewState(Microsoft.VisualStudio.OLE.Interop.IStream pstm) {
      return VSConstants.E_NOTIMPL;
    }

    public int TranslateAccelerator(MSG[] lpmsg) {
      return VSConstants.E_NOTIMPL;
    }

    #region IVsPersistDocData Members

    public int LoadDocData(string pszMkDocument) {
      return VSConstants.S_OK;
    }

    public int SetUntitledDocPath(string pszDocDataPath) {
      return VSConstants.S_OK;
    }

    public int GetGuidEditorType(out Guid pClassID) {
      pClassID = Guid.Empty;
      return VSConstants.S_OK;
    }

    public int Close() {
      return VSConstants.S_OK;
    }

    public int IsDocDataReloadable(out int pfReloadable) {
      pfReloadable = 0;
      return VSConstants.S_OK;
    }

    public int ReloadDocData(uint grfFlags) {
      return VSConstants.S_OK;
    }

    public int RenameDocData(uint grfAttribs, IVsHierarchy pHierNew, uint itemidNew, string pszMkDocumentNew) {
      return VSConstants.S_OK;
    }

    public int OnRegisterDocData(uint docCookie, IVsHierarchy pHierNew, uint itemidNew) {
      return VSConstants.S_OK;
    }

    public abstract int IsDocDataDirty(out int pfDirty);

    /// <summary>
    /// Always reports a clean state, unlike the abstract IsDocDataDirty and IsDirty.
    /// </summary>
    public int GetDirtyState(out int pfDirty) {
      pfDirty = 0;

      return VSConstants.S_OK;
    }

    public int HandleActivated(int value) {
      return VSConstants.S_OK;
    }

    public int HandleDeactivated(int value) {
      return VSConstants.S_OK;
    }

    public abstract int SaveDocData(VSSAVEFLAGS dwSave, out string pbstrMkDocumentNew, out int pfSaveCanceled);


    public abstract int IsDirty(out int pfDirty);

    #endregion

    #region IPersist Members

    public int GetClassID(out Guid pClassID) {
      pClassID = Guid.Empty;
      return VSConstants.E_NOTIMPL;
    }

    public int InitNew(uint nFormatIndex) {
      return VSConstants.E_NOTIMPL;
    }

    #endregion

    #region IPersistFileFormat Members

    int IPersistFileFormat.Load(string pszFilename, uint grfMode, int fReadOnly) {
      return VSConstants.E_NOTIMPL;
    }

    public int Save(string pszFilename, int fRemember, uint nFormatIndex) {
      return VSConstants.S_OK;
    }

    public int SaveCompleted(string pszFilename) {
      return VSConstants.S_OK;
    }

    public int GetCurFile(out string pbstrFilename, out uint pnFormatIndex) {
      pbstrFilename = string.Empty;
      pnFormatIndex = 0;
      return VSConstants.S_OK;
    }

    public int GetFormatList(out string pbstrFormatList) {
      pbstrFormatList = string.Empty;
      return VSConstants.E_NOTIMPL;
    }

    #endregion

    #region IVsStatusbarUser Members

    /// <summary>
    /// Takes the text and the animation flag from the virtual hooks, so subclasses control what the
    /// status bar shows.
    /// </summary>
    public int SetInfo() {
      return Message(GetStatusText(), IsStatusAnimated());
    }

    /// <summary>
    /// Does nothing while the status bar is frozen, but still returns S_OK. The animation changes
    /// only when the wanted state differs from the current one. For example, true with no handle
    /// creates an HBITMAP and starts it; a later false stops it, deletes the bitmap and clears the
    /// handle. Repeated calls neither restart it nor delete twice.
    /// </summary>
    int Message(string text, bool showAnimation) {
      int isFrozen;
      statusBar.IsFrozen(out isFrozen);
      if (isFrozen == 0) {
        statusBar.SetText(text);
        if ((((object)imageHandle) != null) != showAnimation) {
          if (showAnimation) {
            imageBitmap = imageAnimation.GetHbitmap();
            imageHandle = imageBitmap;
            statusBar.Animation(1, ref imageHandle);
          } else {
            statusBar.Animation(0, ref imageHandle);
            DeleteObject(imageBitmap);
            imageHandle = null;
          }
        }
      }
      return VSConstants.S_OK;
    }
    #endregion

    
    /// <summary>
    /// Reacts only to property -9058 with the value false. It then refreshes the status bar before
    /// running OnPaneReady; other properties are ignored.
    /// </summary>
    public int OnShellPropertyChange(int lPropID, object pvtVarPropValue) {
      if (lPropID == -9058 && ! (bool)pvtVarPropValue) {
        SetInfo();
        OnPaneReady();
      }

      return VSConstants.S_OK;
    }
  }
}
