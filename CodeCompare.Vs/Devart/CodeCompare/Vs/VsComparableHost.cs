/*
 * Hosts a Visual Studio text editor window frame inside a WinForms control, so that one side of a
 * comparison can show in the native editor. SetParent wraps the child frame's editor through an
 * IVsTextEditorFactory, reparents the frame to this control's window handle, and keeps the frame
 * window sized to the control. Paint or render notifications from the wrapped editor are raised
 * again as this host's Render event. When the editor adapter closes, the host revokes
 * drag-and-drop, closes the frame and may reopen the document described by the frame info popped
 * at construction.
 */
namespace Devart.CodeCompare.Vs {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Forms;
    using Devart.Common;
    using Devart.FileCompare;
    using Devart.Shell;
    using Devart.Shell.Compare;
    using Devart.Shell.TextCompare;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell.Interop;
	using Microsoft.VisualStudio.Utilities;
    
    internal class VsComparableHost: FixedUserControl, IComparableHost, IDiffRendererSupport {
		public event RenderEventHandler Render;
        readonly FileCompareUnit _compareUnit;
		IVsWindowFrame _childFrame;
		IVsWindowFrame _parentFrame;
		IntPtr _childFrameHwnd;
		ITextEditorEx _textEditor;
        bool _isInitialized;
	    DragDropService _dragDropSvc;
        IntPtr _dragDropTargetHandle;
        FrameInfo _borrowedFrame;

        public VsComparableHost(IVsWindowFrame childFrame, FileCompareUnit compareUnit) {
            this._childFrame = childFrame;
            _compareUnit = compareUnit;
            // Pops the saved frame info for the compared file; CheckBorrowedDocument later uses it
            // to reopen that document at most once.
            _borrowedFrame = BorrowedFramesService.Pop(compareUnit.ComparedFile.File);
        }

        protected override void OnSizeChanged(EventArgs e) {
            // SetParentInternal passes EventArgs.Empty only to resize the child frame window, so
            // in that case the base handler and its Resize listeners are skipped.
            if (e != EventArgs.Empty)
                base.OnSizeChanged(e);
            // Stays zero until SetParentInternal has found the frame window under this control's
            // handle.
            if (_childFrameHwnd != IntPtr.Zero)
                UnsafeNativeMethods.SetWindowPos(_childFrameHwnd, IntPtr.Zero, 0, 0, Width, Height, (uint)SetWindowPosFlags.SWP_NOACTIVATE);
        }

        public ITextEditorEx GetEditor() {
			return _textEditor;
		}
		public void SetParent(IServiceProvider svcProvider, Control parentControl) {
		    // With per-monitor DPI awareness on, the whole reparenting runs inside a system-aware
		    // DPI scope that ends when the using block exits.
		    if (DpiAwareness.IsPerMonitorAwarenessEnabled) {
		        using (DpiAwareness.EnterDpiScope(DpiAwarenessContext.SystemAware)) {
		            SetParentInternal(svcProvider, parentControl);
		        }
		    }
		    else {
		        SetParentInternal(svcProvider, parentControl);
		    }
		}

		protected override void Dispose(bool disposing) {
			// Unsubscribes the same handler Initialize chose: Render when the editor supports
			// IDiffRendererSupport, TextPainted otherwise.
			if (_textEditor is IDiffRendererSupport) {
				((IDiffRendererSupport)_textEditor).Render -= EditorTextRendered;
			} else if (_textEditor != null) {
				_textEditor.TextPainted -= EditorTextPainted;
			}
			if (_textEditor is ICloseNotify) {
				((ICloseNotify)_textEditor).Closed -= EditorAdapterClosed;
			}
			base.Dispose(disposing);
		}
	    void SetParentInternal(IServiceProvider svcProvider, Control parentControl) {
            // A repeated call with the same parent after initialization does nothing.
            if (Parent == parentControl && _isInitialized)
				return;
			if (Parent != null)
				Parent.Controls.Remove(this);
            // If the first initialization fails while a child frame exists, the frame is dropped
            // and initialization is retried without it, which wraps an editor without reparenting
            // and gives this control a single border.
            if (!_isInitialized && !Initialize(svcProvider) && _childFrame != null) {
                _childFrame = null;
                Initialize(svcProvider);
			}
            if (_childFrame != null) {
				if (parentControl != null && parentControl.Visible)
					_childFrame.Show();
				// The first child window of this control is the reparented frame's window;
				// OnSizeChanged sizes it to Width and Height.
				_childFrameHwnd = UnsafeNativeMethods.GetWindow(Handle, (uint)GetWindowCmd.GW_CHILD);
				if (parentControl != null)
					SupportDragAndDrop(svcProvider);
            }
            // Outlining is validated only once, on the first call that reaches this point.
            if (!_isInitialized) {
                _isInitialized = true;
                if (_childFrame != null) {
                    VsFileCompareWindowPane pane = VsDocumentUtils.GetDocumentView<VsFileCompareWindowPane>(_parentFrame);
                    VsOptionsObserver observer = svcProvider.GetService(typeof(VsOptionsObserver)) as VsOptionsObserver;
                    if (pane != null && observer != null)
                        observer.ValidateOutlining(pane, _childFrame);
                }
            }
			if (parentControl != null) {
				parentControl.Controls.Add(this);
				BringToFront();
                // Passing EventArgs.Empty sizes the frame window to the new parent's fill area
                // without raising the size event again.
                OnSizeChanged(EventArgs.Empty);
            }
		}
		bool Initialize(IServiceProvider svcProvider) {
			// On the retry path, this disposes the editor wrapped by the failed first attempt.
			if (_textEditor != null)
				_textEditor.Dispose();
			IVsTextEditorFactory editorFactory = (IVsTextEditorFactory)svcProvider.GetService(typeof(IVsTextEditorFactory));
			_textEditor = editorFactory.WrapTextEditor(svcProvider, _childFrame);
			if (_textEditor == null)
				return false;
			if (_textEditor is IDiffRendererSupport) {
				((IDiffRendererSupport)_textEditor).Render += EditorTextRendered;
			} else {
				_textEditor.TextPainted += EditorTextPainted;
			}
			if (_textEditor is ICloseNotify) {
				((ICloseNotify)_textEditor).Closed += EditorAdapterClosed;
			}
			_parentFrame = svcProvider.GetService(typeof(IVsWindowFrame)) as IVsWindowFrame;
			Dock = DockStyle.Fill;
			if (_childFrame != null) {
			    // Keeps the frame's previous parent so it can be restored if attaching to this
			    // control's handle fails.
			    IVsWindowFrame savedParent = VsDocumentUtils.GetDocumentParentFrame(_childFrame);
                if (!VsDocumentUtils.SetDocumentParentFrame(_childFrame, _parentFrame))
					return false;
                if (!VsDocumentUtils.SetDocumentParentHwnd(_childFrame, Handle)) {
                    VsDocumentUtils.SetDocumentParentFrame(_childFrame, savedParent);
                    return false;
                }
            	// Routes the hosted editor's key bindings through the file-compare UI context.
            	VsDocumentUtils.SetDocumentParentKeyBindings(_childFrame, GuidList.GuidFileCompareUIContext);
			} else {
				BorderStyle = BorderStyle.FixedSingle;
			}
			return true;
		}
		
		void EditorAdapterClosed(object sender, EventArgs eventArgs) {
			// A host running without a child frame has nothing to close or restore.
			if (_childFrame == null)
		    {
		        return;
		    }

		    if (_dragDropSvc != null) {
                _dragDropSvc.RevokeTarget(_dragDropTargetHandle);
                _dragDropTargetHandle = IntPtr.Zero;
                _dragDropSvc = null;
            }

            _childFrame.ShowNoActivate();
			// If closing the frame fails, the saved frame info is dropped, so no document is
			// reopened.
			if (!ErrorHandler.Succeeded(_childFrame.CloseFrame(0x10100))) {
                _borrowedFrame = null;
            }
            CheckBorrowedDocument();
		}

        void CheckBorrowedDocument() {
            if (_borrowedFrame == null)
                return;
            try {
                string stack = string.Empty;
                try {
                    stack = Environment.StackTrace;
                }
                catch (ArgumentException) {
                    // do nothing - it is a .Net exception
                }
                // When the close comes from Visual Studio closing its document frames, detected by
                // that method name in the call stack, the document is not reopened.
                if (stack != null && stack.Contains("Microsoft.VisualStudio.Platform.WindowManagement.WindowManagerService.CloseDocumentFrames")) {
                    _borrowedFrame = null;
                    return;
                }
                // The frame info is cleared once this call returns, so a later close cannot reopen
                // the document again.
                IVsWindowFrame wnd = VsDocumentUtils.CreateNewDocument(_borrowedFrame);
                _borrowedFrame = null;
                if (wnd != null) {
                    wnd.ShowNoActivate();
                }
            } catch (Exception exception) {
                // Failures are reported through the provider rather than propagating out of the
                // Closed handler.
                VsOperationFailedProvider.HandleException("Restore borrowed frame", exception);
            }
        }

        void EditorTextPainted(object sender, PaintEventArgs e) {
			if (Render != null) {
				// Editors without their own render support get a GDI+ renderer built over the
				// paint event's Graphics.
				Render(this, new RenderEventArgs(new GdiPlusEditorRenderer(_textEditor, e.Graphics)));
			}
		}
		void EditorTextRendered(object sender, RenderEventArgs e) {
			if (Render != null) {
				Render(this, e);
			}
		}
		List<IntPtr> GetChildWindowsWithRects(IntPtr parent) {
			List<IntPtr> result = new List<IntPtr>();
			// The list is reached by the native callback through this handle's pointer; the
			// finally block frees the handle even if enumeration throws.
			GCHandle listHandle = GCHandle.Alloc(result);
			try {
				UnsafeNativeMethods.EnumChildWindows(parent, EnumWindow, GCHandle.ToIntPtr(listHandle));
			} finally {
				// Free the handle
				if (listHandle.IsAllocated)
					listHandle.Free();
			}
			return result;
		}
		bool EnumWindow(IntPtr handle, IntPtr pointer) {
			List<IntPtr> list = GCHandle.FromIntPtr(pointer).Target as List<IntPtr>;
			if (list == null)
				throw new InvalidCastException("GCHandle Target could not be cast as List<IntPtr>");
			list.Add(handle);
			// Returning true continues enumeration, so every descendant window is collected.
			return true;
		}
		void SupportDragAndDrop(IServiceProvider svcProvider) {
			// Starts with the frame window's first child; the first descendant whose class name
			// contains "HwndWrapper" replaces it as the drop target.
			_dragDropTargetHandle = UnsafeNativeMethods.GetWindow(_childFrameHwnd, (uint)GetWindowCmd.GW_CHILD);
			foreach (IntPtr wnd in GetChildWindowsWithRects(_dragDropTargetHandle)) {
				StringBuilder sb = new StringBuilder(100);
				UnsafeNativeMethods.GetClassName(wnd, sb, 100);
				if (sb.ToString().Contains("HwndWrapper")) {
					_dragDropTargetHandle = wnd;
					break;
				}
			}
			if (_dragDropTargetHandle != IntPtr.Zero) {
				_dragDropSvc = svcProvider.GetService(typeof(DragDropService)) as DragDropService;
				// The last argument is false for merge-result and resource sides and true for all
				// others.
				_dragDropSvc.RegisterTarget(_dragDropTargetHandle, svcProvider.GetService(typeof(FileCompareControl)) as FileCompareControl, _textEditor, _compareUnit.ComparedFile.Type != ComparedItemType.MergeResult && _compareUnit.ComparedFile.Type != ComparedItemType.Resource);
			}
		}
	}
}
