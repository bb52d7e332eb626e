/*
 * Wraps a shell window frame that hosts a document and exposes it through the text-editor
 * contract: dirty and read-only state, saving, activation, screen coordinates, closing and
 * warnings. The constructor subscribes to the frame's notifications and takes the document object
 * out of the frame; Modified, ReadOnly and Save all act on that object. Dispose calls
 * ReleaseFrame, which drops the subscription and the frame reference and raises Closed. OnClose,
 * called by the shell, refuses the close until that release has happened.
 */
using System;
using System.Runtime.InteropServices;

using EnvDTE;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.TextManager.Interop;

using Devart.CodeCompare;
using Devart.CodeCompare.Vs;
using Devart.Common;
using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

using Point = System.Drawing.Point;
using TextSpan = Devart.Shell.TextSpan;

internal sealed class WindowFrameEditor : StubTextEditorBase, ICloseNotify, ISavableEditor, IWarningProvider, IVsWindowFrameNotify, IVsWindowFrameNotify3
{
  #region Fields
  private readonly IServiceProvider m_serviceProvider;
  private readonly object m_editor;
  /// <summary>
  /// Set to null by ReleaseFrame, after which Activate only runs the base activation and Save
  /// returns false.
  /// </summary>
  private IVsWindowFrame m_windowFrame;
  private IntPtr m_windowHandle;

  /// <summary>
  /// Stays zero when the frame lacks IVsWindowFrame2, and ReleaseFrame then skips Unadvise.
  /// </summary>
  private uint m_windowFrameNotifyCookie;

  /// <summary>
  /// Makes ReleaseFrame run once; OnClose reads it to decide whether closing may proceed.
  /// </summary>
  private bool m_disposed;

  private WarningCollection m_warnings = new WarningCollection();

  #endregion

  #region Constructors

  public WindowFrameEditor(IServiceProvider serviceProvider, IVsWindowFrame windowFrame)
  {
    m_serviceProvider = serviceProvider;
    m_windowFrame = windowFrame;

    try
    {
      // A frame yields an UnsupportedFileWarning and a null frame a CantOpenFileWarning. If
      // reading the document object throws, no warning is added.
      if (windowFrame != null)
      {
        // subscribe for window frame events
        if (windowFrame is IVsWindowFrame2)
          ((IVsWindowFrame2) windowFrame).Advise(this, out m_windowFrameNotifyCookie);

        // get editor object from its window frame
        m_editor = VsDocumentUtils.GetFrameObjectOrThrow<object>(windowFrame, false);
        m_warnings.Add(new UnsupportedFileWarning());
      }
      else
      {
        m_warnings.Add(new CantOpenFileWarning());
      }
    }
    catch (Exception ex)
    {
      Tracer.WriteError(ex);
      // Errors are not rethrown. They are traced and shown through IOperationFailedProvider when
      // the service provider has one, and the document object stays null.
      if (serviceProvider.GetService(typeof(IOperationFailedProvider)) != null)
        (serviceProvider.GetService(typeof(IOperationFailedProvider)) as IOperationFailedProvider).ShowError(ex);
    }
  }
  #endregion

  #region Methods

  #region GetDocData

  public object GetDocData()
  {
    return m_editor;
  }
  #endregion

  #region ReleaseFrame

  protected void ReleaseFrame(bool disposing)
  {
    if (m_disposed)
      return;

    m_disposed = true;
    try
    {
      if (m_windowFrame != null)
      {
        // remove window frame events subscription
        if (m_windowFrame is IVsWindowFrame2 && m_windowFrameNotifyCookie != 0)
        {
          ((IVsWindowFrame2) m_windowFrame).Unadvise(m_windowFrameNotifyCookie);
          m_windowFrameNotifyCookie = 0;
        }
        // clear window frame object reference
        m_windowFrame = null;
        // Closed is raised only when a frame was held, so an editor built with a null frame never
        // raises it.
        if (Closed != null)
          Closed(this, EventArgs.Empty);
      }
    }
    catch (Exception ex)
    {
      // Release errors are only traced, so Dispose does not throw. Because m_disposed is already
      // true, a failed release is not retried.
      Tracer.WriteError(ex);
    }
  }
  #endregion

  #endregion

  #region Properties

  #region Modified

  public override bool Modified
  {
    get
    {
      // Document objects without IVsPersistDocData count as unmodified.
      if (GetDocData() is IVsPersistDocData)
      {
        var _pfModified = 0;
        (GetDocData() as IVsPersistDocData).IsDocDataDirty(out _pfModified);
        return _pfModified != 0;
      }
      else
      {
        return false;
      }
    }
  }
  #endregion

  #region ReadOnly

  public override bool ReadOnly
  {
    get
    {
      // Without IVsPersistDocData2, the document reads as writable and setting the property does
      // nothing.
      if (GetDocData() is IVsPersistDocData2)
      {
        var _pfReadOnly = 0;
        (GetDocData() as IVsPersistDocData2).IsDocDataReadOnly(out _pfReadOnly);
        return _pfReadOnly != 0;
      }
      else
      {
        return false;
      }
    }
    set
    {
      if (GetDocData() is IVsPersistDocData2)
        (GetDocData() as IVsPersistDocData2).SetDocDataReadOnly(value ? 1 : 0);
    }
  }
  #endregion
  #endregion

  #region Events

  #region Saved

  public event EventHandler Saved;

  #endregion

  public override Point ClientToScreen(Point point)
  {
    if (m_windowHandle == IntPtr.Zero)
      m_windowHandle = VsDocumentUtils.GetFrameHandle(m_windowFrame);
    UnsafeNativeMethods.ClientToScreen(m_windowHandle, ref point);

    // The result is moved one pixel down; a point that maps to screen (110, 220) is returned as
    // (110, 221).
    point.Y++;

    return point;
  }

  public override void Activate()
  {
    base.Activate();
    if (m_windowFrame != null)
      m_windowFrame.Show();
  }

  #region Closed

  public event EventHandler Closed;

  #endregion

  #endregion
  #region Interface realization

  #region IDisposable

  public override void Dispose()
  {
    ReleaseFrame(true);
  }
  #endregion

  #region ISavableEditor

  public bool Save(bool forceSave)
  {
    if (m_windowFrame == null)
      return false;
    // Saving needs the frame's persist item and item id.
    var windowFrameItem = VsDocumentUtils.GetPersistItemChecked(m_windowFrame, true);
    if (windowFrameItem == null)
      return false;
    var itemId = VsDocumentUtils.GetFrameOrdinalChecked(m_windowFrame, true);
    // GetIUnknownForObject adds a reference, and Marshal.Release drops it after SaveItem returns.
    var docIdentifier = Marshal.GetIUnknownForObject(GetDocData());
    int resultCode;
    // forceSave selects Save As instead of a plain save. The method returns true only when
    // SaveItem returns S_OK and the Save As was not canceled, and Saved is raised only then.
    var saved = windowFrameItem.SaveItem((forceSave ? VSSAVEFLAGS.VSSAVE_SaveAs : VSSAVEFLAGS.VSSAVE_Save), String.Empty, (UInt32) itemId, docIdentifier, out resultCode) == VSConstants.S_OK && resultCode == 0;
    Marshal.Release(docIdentifier);

    if(saved && Saved != null)
      Saved(this, EventArgs.Empty);

    return saved;
  }
  #endregion

  #region IWarningProvider

  public Devart.CodeCompare.WarningCollection GetWarnings()
  {
    return m_warnings;
  }

  #endregion
  #region IVsWindowFrameNotify3

  /// <summary>
  /// These notification handlers accept every event with S_OK and do nothing else.
  /// </summary>
  public int OnShow(int fShow)
  {
    return VSConstants.S_OK;
  }

  public int OnMove(int x, int y, int w, int h)
  {
    return VSConstants.S_OK;
  }

  public int OnSize(int x, int y, int w, int h)
  {
    return VSConstants.S_OK;
  }

  public int OnClose(ref uint pgrfSaveOptions)
  {
    // Before release, the frame from the service provider is asked to close. If m_disposed is
    // still false afterwards, E_ABORT cancels the close.
    if (!m_disposed)
    {
      var frame = m_serviceProvider.GetService(typeof (IVsWindowFrame)) as IVsWindowFrame;
      if(frame != null)
        frame.CloseFrame(pgrfSaveOptions);
      if(!m_disposed)
        return VSConstants.E_ABORT;
    }
    return VSConstants.S_OK;
  }

  public int OnDockableChange(int fDockable, int x, int y, int w, int h)
  {
    return VSConstants.S_OK;
  }
  #endregion
  #region IVsWindowFrameNotify

  public int OnMove()
  {
    return VSConstants.S_OK;
  }

  public int OnSize()
  {
    return VSConstants.S_OK;
  }

  public int OnDockableChange(int fDockable)
  {
    return VSConstants.S_OK;
  }
  #endregion

  #endregion
}
