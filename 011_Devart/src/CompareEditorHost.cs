/*
 * Embeds a Visual Studio window frame holding a text editor inside a WinForms control, and
 * forwards the editor's drawing to a Render event. The frame is wrapped on the first SetParent
 * call, and an embedding failure is retried once with no frame at all. Later calls only move the
 * control to a new parent and resize the frame's window to match. When the wrapped editor reports
 * that it closed, the host revokes drag and drop, closes the frame and reopens the parent document
 * taken from PendingRegistry at construction. Handlers attached in InitializeEditor are detached
 * in Dispose by the same type tests.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

using Devart.Common;

using Devart.FileCompare;
using Devart.CodeCompare.Vs;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Utilities;

/// <summary>
/// Embeds IDE window to VSPackage.
/// </summary>
internal sealed class CompareEditorHost : FixedUserControl, IComparableHost
{
  /// <summary>
  /// Passed to GetWindow to fetch a window's first child.
  /// </summary>
  private const int GW_CHILD = 5;
  private const uint SWP_NOACTIVATE = 0x0010;
  private const uint FrameCloseOptions = 0x00010100;
  /// <summary>
  /// Buffer capacity handed to GetClassName when searching child windows by class name.
  /// </summary>
  private const int ClassNameLength = 100;

  private readonly FileCompareUnit fileCompareUnit;
  
  /// <summary>
  /// The frame being embedded. It becomes null when embedding fails and the editor is rewrapped
  /// without a frame, and most frame work is skipped from then on.
  /// </summary>
  private IVsWindowFrame vsWindowFrame;
  /// <summary>
  /// Taken from the service provider in InitializeEditor and made the owner of vsWindowFrame; it is
  /// also the frame searched for the ComparePane.
  /// </summary>
  private IVsWindowFrame vsToolWindowFrame;
  
  /// <summary>
  /// First child window of this control after embedding. It stays zero until SetParentPrivate sets
  /// it, and OnSizeChanged resizes nothing while it is zero.
  /// </summary>
  private IntPtr hWndWindowFrame;

  private ITextEditorEx textEditor;

  /// <summary>
  /// Set once by the first SetParentPrivate call, so the editor is wrapped and outlining applied
  /// only once.
  /// </summary>
  private bool editorInitialized;
  
  private DragDropService dragDropService;
  
  /// <summary>
  /// Window registered as the drop target; kept so ViewHost_Closed can revoke the same handle.
  /// </summary>
  private IntPtr hWndArea;
  
  /// <summary>
  /// Cleared once it has been used, or when closing the frame fails, so the parent document is
  /// reopened at most once.
  /// </summary>
  private DocumentKey parentDocument;
  
  public CompareEditorHost(IVsWindowFrame vsWindowFrame, FileCompareUnit fileCompareUnit)
  {
    this.vsWindowFrame = vsWindowFrame;
    this.fileCompareUnit = fileCompareUnit;
    this.parentDocument = PendingRegistry.Take(fileCompareUnit.ComparedFile.File);
  }

  /// <summary>
  /// SetParentPrivate passes EventArgs.Empty as a marker, so the frame window is resized without
  /// raising SizeChanged to subscribers.
  /// </summary>
  protected override void OnSizeChanged(EventArgs e)
  {
    if (!ReferenceEquals(e, EventArgs.Empty))
    {
      base.OnSizeChanged(e);
    }
    if (hWndWindowFrame != IntPtr.Zero)
    {
      UnsafeNativeMethods.SetWindowPos(hWndWindowFrame, IntPtr.Zero, 0, 0, Width, Height, SWP_NOACTIVATE);
    }
  }

  /// <summary>
  /// Raised from whichever editor event InitializeEditor subscribed to, with this host as the
  /// sender.
  /// </summary>
  public event RenderEventHandler Render;

  public ITextEditorEx GetEditor()
  {
    return textEditor;
  }
  
  /// <summary>
  /// Under per-monitor DPI awareness, the embedding runs inside a system-aware DPI scope that is
  /// left when the using block ends.
  /// </summary>
  public void SetParent(System.IServiceProvider serviceProvider, Control parent)
  {
    if (DpiAwareness.IsPerMonitorAwarenessEnabled)
    {
      using (DpiAwareness.EnterDpiScope(DpiAwarenessContext.SystemAware))
        SetParentPrivate(serviceProvider, parent);
    }
    else
    {
      SetParentPrivate(serviceProvider, parent);
    }
  }

  protected override void Dispose(bool disposing)
  {
    if (textEditor is IDiffRendererSupport)
    {
      ((IDiffRendererSupport)textEditor).Render -= textEditor_Render;
    }
    else if (textEditor != null)
    {
      textEditor.TextPainted -= textEditor_Paint;
    }

    if (textEditor is ICloseNotify)
    {
      ((ICloseNotify)textEditor).Closed -= new EventHandler(ViewHost_Closed);
    }

    base.Dispose(disposing);
  }
  
  private void SetParentPrivate(System.IServiceProvider serviceProvider, Control parent)
  {
    // Nothing to do when the control is already under this parent and the editor is set up.
    if (ReferenceEquals(Parent, parent) && editorInitialized)
      return;
    
    if (Parent != null)
    {
      Parent.Controls.Remove(this);
    }
    
    // If the first wrap fails while a frame is present, the frame is dropped and the editor is
    // wrapped again without one. The result of the second attempt is not checked.
    if (!editorInitialized && !InitializeEditor(serviceProvider) && vsWindowFrame != null)
    {
      vsWindowFrame = null;
      InitializeEditor(serviceProvider);
    }
    
    if (vsWindowFrame != null)
    {
      if (parent != null && parent.Visible)
      {
        vsWindowFrame.Show();
      }
      
      // After SetFrameHandle the frame's window is this control's first child; that handle is what
      // gets resized and searched for the text view.
      hWndWindowFrame = UnsafeNativeMethods.GetWindow(Handle, GW_CHILD);
      
      if (parent != null)
      {
        EnableDragDrop(serviceProvider);
      }
    }
    
    // Outlining is applied once, and only when a frame was embedded and both the ComparePane and
    // the coordinator are available.
    if (!editorInitialized)
    {
      editorInitialized = true;
      if (vsWindowFrame != null)
      {
        ComparePane comparePane = VsDocumentUtils.GetDocView<ComparePane>(vsToolWindowFrame);
        CompareOutliningCoordinator outliningCoordinator = serviceProvider.GetService(typeof(CompareOutliningCoordinator)) as CompareOutliningCoordinator;
        if (comparePane != null && outliningCoordinator != null)
        {
          outliningCoordinator.ApplyOutlining(comparePane, vsWindowFrame);
        }
      }
    }
    
    if (parent != null)
    {
      parent.Controls.Add(this);
      BringToFront();
      // Sizes the frame window to the freshly docked control without raising SizeChanged.
      OnSizeChanged(EventArgs.Empty);
    }
  }

  /// <summary>
  /// Returns false when the factory yields no editor or the frame cannot be re-owned or
  /// re-parented. A failure on the handle step restores the frame's previous owner first.
  /// </summary>
  private bool InitializeEditor(System.IServiceProvider serviceProvider)
  {
    // Disposes the previous editor, since SetParentPrivate can call this twice.
    if (textEditor != null)
    {
      textEditor.Dispose();
    }
    IVsTextEditorFactory factory = ((IVsTextEditorFactory)serviceProvider.GetService(typeof(IVsTextEditorFactory)));
    textEditor = factory.WrapTextEditor(serviceProvider, vsWindowFrame);
    if (textEditor == null)
    {
      return false;
    }

    // Editors that support diff rendering supply ready render arguments; others are drawn through
    // TextPainted wrapped in a GDI+ renderer.
    if (textEditor is IDiffRendererSupport)
    {
      ((IDiffRendererSupport)textEditor).Render += textEditor_Render;
    }
    else
    {
      textEditor.TextPainted += textEditor_Paint;
    }

    if (textEditor is ICloseNotify)
    {
      ((ICloseNotify)textEditor).Closed += new EventHandler(ViewHost_Closed);
    }

    vsToolWindowFrame = serviceProvider.GetService(typeof(IVsWindowFrame)) as IVsWindowFrame;

    Dock = DockStyle.Fill;
    if (vsWindowFrame != null)
    {
      IVsWindowFrame oldWindowFrame = VsDocumentUtils.GetParentFrame(vsWindowFrame);
      if (!VsDocumentUtils.SetOwnerFrame(vsWindowFrame, vsToolWindowFrame))
        return false;

      if (!VsDocumentUtils.SetFrameHandle(vsWindowFrame, Handle))
      {
        VsDocumentUtils.SetOwnerFrame(vsWindowFrame, oldWindowFrame);
        return false;
      }

      VsDocumentUtils.SetFrameTypeGuid(vsWindowFrame, CommandGuids.EditorFrameGuid);
    }
    else
    {
      // Without an embedded frame, a border is drawn instead.
      BorderStyle = BorderStyle.FixedSingle;
    }

    return true;
  }

  /// <summary>
  /// Runs only for an embedded frame. The drop target is revoked before the frame closes, and a
  /// failed CloseFrame clears parentDocument so the parent is not reopened.
  /// </summary>
  void ViewHost_Closed(object sender, EventArgs e)
  {
    if (vsWindowFrame == null) return;
    
    if (dragDropService != null)
    {
      dragDropService.RevokeTarget(hWndArea);
      hWndArea = IntPtr.Zero;
      dragDropService = null;
    }
    
    vsWindowFrame.ShowNoActivate();
    if (!ErrorHandler.Succeeded(vsWindowFrame.CloseFrame(FrameCloseOptions)))
    {
      parentDocument = null;
    }

    ActivateParentFrame();
  }
  
  private void ActivateParentFrame()
  {
    if (parentDocument == null)
    {
      return;
    }

    // When the close happens on a call stack that passes through
    // VsStandardEditorViewFactory.CreateView, the parent document is not reopened. If reading the
    // stack throws ArgumentException, the empty string lets the reopen go ahead.
    try
    {
      string stackTrace = string.Empty;
      try
      {
        stackTrace = Environment.StackTrace;
      }
      catch (ArgumentException)
      {
      }
      if (stackTrace != null && stackTrace.Contains("VsStandardEditorViewFactory.CreateView"))
      {
        parentDocument = null;
        return;
      }
      // parentDocument is cleared before the frame is shown, so a failure while showing still
      // leaves it used. Any exception is reported, not rethrown.
      IVsWindowFrame vsParentFrameCopy = VsDocumentUtils.OpenComparedDocument(parentDocument);
      parentDocument = null;
      if (vsParentFrameCopy != null)
        vsParentFrameCopy.ShowNoActivate();
    }
    catch (Exception ex)
    {
      VsOperationFailedProvider.HandleException(Resources.Dlg_ViewHost, ex);
    }
  }

  /// <summary>
  /// Wraps the paint Graphics in a GDI+ renderer so Render subscribers get the same argument type
  /// from both editor kinds.
  /// </summary>
  private void textEditor_Paint(object sender, PaintEventArgs e)
  {
    if (Render != null)
    {
      Render(this, new RenderEventArgs(new GdiPlusEditorRenderer(textEditor, e.Graphics)));
    }
  }

  private void textEditor_Render(object sender, RenderEventArgs e)
  {
    if (Render != null)
    {
      Render(this, e);
    }
  }
  
  private List<IntPtr> GetChildWindows(IntPtr hWndParent)
  {
    List<IntPtr> children = new List<IntPtr>();
    
    // The GCHandle carries the managed list through the native callback's lParam, and the finally
    // frees it even if enumeration throws.
    GCHandle listHandle = GCHandle.Alloc(children);
    try
    {
      UnsafeNativeMethods.EnumChildWindows(hWndParent, EnumChildProc, GCHandle.ToIntPtr(listHandle));
    }
    finally
    {
      if (listHandle.IsAllocated)
        listHandle.Free();
    }
    
    return children;
  }
  
  private bool EnumChildProc(IntPtr hWnd, IntPtr lParam)
  {
    GCHandle gch = GCHandle.FromIntPtr(lParam);
    List<IntPtr> children = gch.Target as List<IntPtr>;
    if (children == null)
      throw new InvalidCastException(Resources.GCHandleTarget);
    
    children.Add(hWnd);
    // Returning true keeps EnumChildWindows enumerating.
    return true;
  }
  
  private void EnableDragDrop(System.IServiceProvider serviceProvider)
  {
    // Defaults to the frame window's first child, which is kept when no descendant's class name
    // contains "VsTextView"; otherwise the first matching descendant is used.
    hWndArea = UnsafeNativeMethods.GetWindow(hWndWindowFrame, GW_CHILD);
    
    List<IntPtr> children = GetChildWindows(hWndArea);
    foreach (IntPtr hWndChild in children)
    {
      StringBuilder windowClassName = new StringBuilder(ClassNameLength);
      UnsafeNativeMethods.GetClassName(hWndChild, windowClassName, ClassNameLength);
      
      if (windowClassName.ToString().Contains("VsTextView"))
      {
        hWndArea = hWndChild;
        break;
      }
    }
    
    // The last argument is true only for compared items whose type is neither None nor File.
    if (hWndArea != IntPtr.Zero)
    {
      dragDropService = serviceProvider.GetService(typeof(DragDropService)) as DragDropService;
      dragDropService.RegisterTarget(hWndArea, 
        serviceProvider.GetService(typeof(FileCompareControl)) as FileCompareControl, 
        textEditor, 
        (fileCompareUnit.ComparedFile.Type != ComparedItemType.None) && (fileCompareUnit.ComparedFile.Type != ComparedItemType.File));
    }
  }
}
