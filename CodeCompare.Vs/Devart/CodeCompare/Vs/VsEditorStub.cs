/*
 * Wraps a Visual Studio document frame as a text editor for the compare shell. The constructor
 * subscribes to the frame's notifications, caches its document data and records one warning: an
 * unsupported-file warning when a frame exists, and a can't-open warning when it is null. Modified
 * and ReadOnly query the document data's persistence interfaces, and Save goes through the frame's
 * hierarchy item and raises Saved on success. Dispose unsubscribes, drops the frame and raises
 * Closed. While the stub is not disposed, OnClose asks the frame from the service provider to
 * close and returns E_ABORT unless that led to disposal.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using Devart.Common;
using Devart.Shell.TextCompare;
using Devart.FileCompare;
using Devart.CodeCompare;
using Devart.Shell.Compare;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Marshal = System.Runtime.InteropServices.Marshal;

namespace Devart.CodeCompare.Vs
{
  #region IVsWindowFrameNotify & IVsWindowFrameNotify3 Members

  // IVsWindowFrameNotify makes VSEditorStub to manage close events of VS document frame
  // IVsWIndowFrameNotify3 also notifies when VS document frame moves or resizes
  internal class VsEditorStub : StubTextEditorBase, IVsWindowFrameNotify, IVsWindowFrameNotify3,
    ISavableEditor, ICloseNotify, IWarningProvider
  {
    private readonly IServiceProvider serviceProvider;
    private readonly object docData;
    private IVsWindowFrame docFrame;
    /// <summary>
    /// Filled lazily by ClientToScreen on first use, then reused.
    /// </summary>
    private IntPtr parentHwnd;
    /// <summary>
    /// Zero means the stub is not subscribed to frame notifications.
    /// </summary>
    private uint frameNotifyCookie;
    /// <summary>
    /// Guards both Dispose, which runs its body only once, and OnClose.
    /// </summary>
    private bool disposed = false;
    /// <summary>
    /// Gets exactly one warning in the constructor, unless an exception occurs first.
    /// </summary>
    private WarningCollection warningCollection = new WarningCollection();

    public VsEditorStub(IServiceProvider serviceProvider, IVsWindowFrame docFrame)
    {
      this.serviceProvider = serviceProvider;
      this.docFrame = docFrame;
      try
      {
        if (docFrame != null)
        {
          // set notify events
          IVsWindowFrame2 frame2 = docFrame as IVsWindowFrame2;
          // Notifications are subscribed only when the frame implements IVsWindowFrame2; otherwise
          // the cookie stays zero.
          if (frame2 != null)
            frame2.Advise(this, out frameNotifyCookie);

          this.docData = VsDocumentUtils.GetDocumentData<object>(docFrame, false);
          warningCollection.Add(new UnsupportedFileWarning());
        }
        else
        {
          warningCollection.Add(new CantOpenFileWarning());
        }
      }
      catch (Exception e)
      {
        // Failures are logged and, if an IOperationFailedProvider service exists, shown to the
        // user; the stub is still created, possibly without docData or a warning.
        Tracer.WriteError(e);
        if (serviceProvider.GetService(typeof(IOperationFailedProvider)) != null)
          (serviceProvider.GetService(typeof(IOperationFailedProvider)) as IOperationFailedProvider).ShowError(e);
      }
    }

    public object DocData
    {
      get
      {
        return this.docData;
      }
    }

    /// <summary>
    /// The flag is set first, so repeated calls return at once. Closed is raised only when a frame
    /// was still held, so a stub built with a null frame never raises it.
    /// </summary>
    protected void Dispose(bool disposing)
    {
      if (disposed)
        return;
      disposed = true;
      try
      {
        if (docFrame != null)
        {
          // release events
          IVsWindowFrame2 frame2 = docFrame as IVsWindowFrame2;
          if ((frame2 != null) && (frameNotifyCookie != 0))
          {
            frame2.Unadvise(frameNotifyCookie);
            frameNotifyCookie = 0;
          }

          // The frame is cleared before Closed is raised, so Save returns false from then on,
          // including inside Closed handlers.
          docFrame = null;
          if (Closed != null)
            Closed(this, EventArgs.Empty);
        }
      }
      catch (Exception e)
      {
        Tracer.WriteError(e);
      }
    }

    #region CodeCompareEditorStube Members

    /// <summary>
    /// A nonzero dirty flag means modified. Document data without IVsPersistDocData always reads as
    /// unmodified, and the setter is ignored.
    /// </summary>
    public override bool Modified
    {
      get
      {
        if (DocData is IVsPersistDocData)
        {
          int dirty = 0;
          (DocData as IVsPersistDocData).IsDocDataDirty(out dirty);
          if (dirty != 0)
            return true;
          return false;
        }
        else
          return false;
      }
      set
      {
      }
    }

    /// <summary>
    /// Reads and writes go through IVsPersistDocData2; without it, the property reads false and
    /// assignments are ignored.
    /// </summary>
    public override bool ReadOnly
    {
      get
      {
        if (DocData is IVsPersistDocData2)
        {
          int readOnly = 0;
          (DocData as IVsPersistDocData2).IsDocDataReadOnly(out readOnly);
          if (readOnly != 0)
            return true;
          return false;
        }
        else
          return false;
      }
      set
      {
        if (DocData is IVsPersistDocData2)
          (DocData as IVsPersistDocData2).SetDocDataReadOnly(value ? 1 : 0);
      }
    }

    /// <summary>
    /// The parent window handle is fetched once and cached. The converted point is shifted down one
    /// pixel; for example, client (10,20) with a parent origin at (100,200) gives (110,221).
    /// </summary>
    public override Point ClientToScreen(Point point)
    {
      if (parentHwnd == IntPtr.Zero)
        parentHwnd = VsDocumentUtils.GetDocumentParentHwnd(docFrame);

      UnsafeNativeMethods.ClientToScreen(this.parentHwnd, ref point);
      point.Y++;
      return point;
    }

    /// <summary>
    /// Shows the frame only after the base activation and only while it is still held.
    /// </summary>
    public override void Activate()
    {
      base.Activate();

      if (docFrame != null)
        docFrame.Show();
    }

    public override void Dispose()
    {
      this.Dispose(true);
    }
    #endregion

    #region IVsWindowFrameNotify Members

    /// <summary>
    /// When not yet disposed, it closes the frame obtained from the service provider, passing the
    /// same save options. If that did not dispose the stub, it returns E_ABORT instead of S_OK.
    /// </summary>
    public int OnClose(ref uint pgrfSaveOptions)
    {
      if (!disposed)
      {
        IVsWindowFrame frame = serviceProvider.GetService(typeof(IVsWindowFrame)) as IVsWindowFrame;
        if (frame != null)
          frame.CloseFrame(pgrfSaveOptions);
        if (!disposed)
          return VSConstants.E_ABORT;
      }
      return VSConstants.S_OK;
    }

    /// <summary>
    /// The IVsWindowFrameNotify position and visibility callbacks only acknowledge with S_OK.
    /// </summary>
    public int OnDockableChange(int fDockable, int x, int y, int w, int h)
    {
      return VSConstants.S_OK;
    }

    public int OnMove(int x, int y, int w, int h)
    {
      return VSConstants.S_OK;
    }

    public int OnShow(int fShow)
    {
      return VSConstants.S_OK;
    }

    public int OnSize(int x, int y, int w, int h)
    {
      return VSConstants.S_OK;
    }

    #endregion

    #region ISavableEditor Members

    public event EventHandler Saved;

    /// <summary>
    /// Returns false when the frame is gone, has no persistable hierarchy item or the Save As is
    /// canceled; Saved is raised only on success.
    /// </summary>
    public bool Save(bool saveAs)
    {
      // check whether frame object still alive
      if (docFrame == null)
        return false;

      // A frame without a persistable hierarchy item cannot be saved here, so false is returned.
      IVsPersistHierarchyItem item = VsDocumentUtils.GetDocumentHierarchyItem(docFrame, true);
      if (item == null)
        return false;

      int docItemId = VsDocumentUtils.GetDocumentItemID(docFrame, true);
      // GetIUnknownForObject adds a COM reference, which the finally block releases even if
      // SaveItem throws.
      IntPtr docDataPtr = Marshal.GetIUnknownForObject(DocData);
      int canceled;
      int res;
      // A canceled Save As still returns S_OK, so the canceled flag is checked as well.
      try
      {
        // An empty string is passed as the new document name, together with the document's own
        // item ID.
        res = item.SaveItem(saveAs ?
          VSSAVEFLAGS.VSSAVE_SaveAs :
          VSSAVEFLAGS.VSSAVE_Save, "", (uint)docItemId, docDataPtr, out canceled);
      }
      finally
      {
        Marshal.Release(docDataPtr);
      }

      bool result = (res == VSConstants.S_OK && canceled == 0);
      if (result && (Saved != null))
        Saved(this, EventArgs.Empty);
      return result;
    }

    #endregion

    #region ICloseNotify Members

    /// <summary>
    /// Raised from Dispose after the frame has been released.
    /// </summary>
    public event EventHandler Closed;

    #endregion

    #region IWarningProvider Members

    /// <summary>
    /// Returns the stub's own collection, not a copy, so callers see and affect the same instance.
    /// </summary>
    public WarningCollection GetWarnings()
    {
      return this.warningCollection;
    }

    #endregion

    #region IVsWindowFrameNotify3 Members

    /// <summary>
    /// The IVsWindowFrameNotify3 callbacks are likewise acknowledged without action.
    /// </summary>
    public int OnDockableChange(int fDockable)
    {
      return VSConstants.S_OK;
    }

    public int OnMove()
    {
      return VSConstants.S_OK;
    }

    public int OnSize()
    {
      return VSConstants.S_OK;
    }
    #endregion
  }
  #endregion
}
