/*
 * Adapts a Visual Studio code window opened in a document frame to the app's text editor
 * interfaces. Through it the compare UI reads and edits the buffer, tracks caret, selection and
 * scrolling, hides regions and draws over the view's text. The constructor takes the buffer, code
 * window and view from the frame and subclasses the view's native window to paint an overlay,
 * report mouse actions and move scroll bars. It also connects to the buffer and view event points
 * and puts a ShortcutCommandFilter in the view's command chain. VS callbacks become the adapter's
 * own events, and the cached full text is dropped on each buffer change. Dispose undoes these
 * steps, restores the original window procedure and raises Closed.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using IServiceProvider = System.IServiceProvider;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;

using Devart.Common;
using Devart.Common.IoC;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Devart.FileCompare;
using Devart.CodeCompare;


namespace Devart.CodeCompare.Vs
{
	/// <summary>
	/// Derived adapters supply line text, line lengths and the span tracker, and may override the
	/// painting, scrolling and geometry hooks marked virtual below.
	/// </summary>
	public abstract class VsEditorAdapter : ICloseNotify, ISavableEditor, IWarningProvider, ICollapsableEditor, ICommandTarget, IHelpContextProvider, IPropertyProvider, ITextEditor, ITextEditorEx, IEncodingProvider, IVsWindowFrameNotify, IVsWindowFrameNotify3, IVsTextLinesEvents, IVsTextViewEvents, IComponent, IDisposable, IWin32Window
	{
		#region constants

		/// <summary>
		/// Win32 values used by the window-procedure subclass and the scroll bar layout:
		/// GWL_WNDPROC swaps the window procedure and GWL_STYLE reads the style bits tested against
		/// SBS_VERT.
		/// </summary>
		private const int GWL_WNDPROC = -4;
		private const int GWL_STYLE = -16;

		private const int WM_DESTROY = 0x0002;
		private const int WM_MOVE = 0x0003;
		private const int WM_SIZE = 0x0005;
		private const int WM_PAINT = 0x000F;
		private const int WM_WINDOWPOSCHANGED = 0x0047;
		private const int WM_MOUSEMOVE = 0x0200;
		private const int WM_LBUTTONDOWN = 0x0201;
		private const int WM_LBUTTONUP = 0x0202;
		private const int WM_LBUTTONDBLCLK = 0x0203;
		private const int WM_RBUTTONDOWN = 0x0204;
		private const int WM_RBUTTONUP = 0x0205;
		private const int WM_PRINT = 0x0317;

		/// <summary>
		/// Combined in the WM_PRINT request so the view renders its frame, client area, background
		/// and child windows into the offscreen buffer.
		/// </summary>
		private const int PRF_NONCLIENT = 0x0002;
		private const int PRF_CLIENT = 0x0004;
		private const int PRF_ERASEBKGND = 0x0008;
		private const int PRF_CHILDREN = 0x0010;

		private const int SBS_VERT = 0x0001;
		private const uint SWP_NOZORDER = 0x0004;
		private const int RDW_INTERNALPAINT = 0x0002;
		private const int RDW_UPDATENOW = 0x0100;

		private const int SB_HORZ = 0;
		private const int SB_VERT = 1;

		/// <summary>
		/// HRESULT returned when a command cannot be routed, both by the adapter and by its command
		/// filter.
		/// </summary>
		private const int OLECMDERR_E_NOTSUPPORTED = unchecked((int)0x80040100);
		private const int ToggleWordWrapCmdId = 121;
		private const uint OutliningCmdId = 144;
		/// <summary>
		/// Bit of the buffer state flags that marks it read-only; the ReadOnly setter changes only
		/// this bit.
		/// </summary>
		private const uint ReadOnlyStateFlag = 1;

		#endregion

		#region fields
		
		/// <summary>
		/// OnClose forwards a close to the frame only while _isInitialized is true. _disposed is
		/// set first thing in Dispose so repeated calls return at once, and it also stops
		/// RegionScanner from requesting a new observer.
		/// </summary>
		protected bool _isInitialized;
		protected bool _disposed;
		private readonly IServiceProvider _serviceProvider;

		private IVsWindowFrame _vsFrame;
		private IVsTextView _vsTextView;
		private IVsCodeWindow _vsCodeView;
		private IVsTextLines _vsTextLines;
		private IOleCommandTarget _vsTextViewCommandTarget;

		private ShortcutCommandFilter _commandsHandler;

		/// <summary>
		/// Native handle of the text view window; it is subclassed, enumerated and moved by the
		/// layout code, and set to zero on dispose.
		/// </summary>
		private IntPtr _hWndText;
		/// <summary>
		/// Window procedure that was in place before subclassing; every message not swallowed is
		/// chained to it, and it is put back on WM_DESTROY and on dispose.
		/// </summary>
		private IntPtr _textViewWindowProc = IntPtr.Zero;
		/// <summary>
		/// Holds the subclass delegate so the garbage collector keeps it alive while the native
		/// window still calls through its function pointer.
		/// </summary>
		private Common.UnsafeNativeMethods.WndProc _newWndProc;
		/// <summary>
		/// Connection cookies; zero means not connected, which both the connect and the disconnect
		/// helpers rely on.
		/// </summary>
		private uint _vsTextLinesEventsCke;
		private uint _vsTextViewEventsCke;
		private uint _vsFrameNotifyCke;

		/// <summary>
		/// Cached full buffer text, where null means stale; cleared on every buffer change and
		/// refilled lazily by the Text getter.
		/// </summary>
		private string _text = null;

		/// <summary>
		/// Client rectangle of the text view, refreshed on move and size messages and exposed
		/// through ClientSize.
		/// </summary>
		private System.Drawing.Rectangle _clientRectangle;
		private System.Windows.Forms.ScrollBars _visibleScrollBars = System.Windows.Forms.ScrollBars.None;
		/// <summary>
		/// True once this adapter has moved the scroll bars, so that turning the option off later
		/// causes exactly one relayout of the editor.
		/// </summary>
		private bool _movingScrollBars;
		private Panel _cornerPanel;
		/// <summary>
		/// Last word-wrap state read from the command status, returned when no active document can
		/// be queried.
		/// </summary>
		private bool _isWordWrap;

		/// <summary>
		/// Requested scroll bar layout; set through the scroll bar property and tested for
		/// VerticalLeft by the layout code.
		/// </summary>
		private Devart.Shell.ScrollBars _scrollBars = Devart.Shell.ScrollBars.Horizontal | Devart.Shell.ScrollBars.Vertical | Devart.Shell.ScrollBars.HorizontalAuto | Devart.Shell.ScrollBars.VerticalAuto;

		/// <summary>
		/// Created lazily by RegionScanner and released on dispose.
		/// </summary>
		private VsHiddenTextObserver _regionScanner;
		#endregion

		/// <summary>
		/// Line lengths are used to clamp the end of hidden regions, to build the end point when
		/// all text is replaced, and to re-place the selection after Tab.
		/// </summary>
		public abstract string GetLine(int lineIndex);

		public abstract int GetLineLength(int lineIndex);

		/// <summary>
		/// May return null, in which case line changes still raise TextChanged but no tracked spans
		/// are shifted.
		/// </summary>
		public abstract ISpanTracker GetSpanTracker();

		/// <summary>
		/// Order matters here: the window handle must be known before the subclass and the first
		/// scroll bar layout, and the text view must be set before the command filter adds itself
		/// to its chain. Each subscription made here has a matching undo in Dispose.
		/// </summary>
		public VsEditorAdapter(IServiceProvider serviceProvider, IVsWindowFrame docFrame)
		{
			Tracer.WriteInfo(ResourceStrings.ResolveString(-971274049));
			_serviceProvider = serviceProvider;
			_vsFrame = docFrame;

			_vsTextLines = VsDocumentUtils.GetTextBuffer(docFrame);
			_vsCodeView = VsDocumentUtils.GetCodeWindow(docFrame);
			_vsTextView = VsDocumentUtils.GetTextView(docFrame);

			// Only code windows that expose the extended interface get the splitter-disabling
			// initialization; others keep their own behavior.
			if (_vsCodeView is IVsCodeWindowEx)
			{
				((IVsCodeWindowEx)_vsCodeView).Initialize((uint)_codewindowbehaviorflags.CWB_DISABLESPLITTER,
					VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_Filter,
					null, null, 0, null);
			}

			_hWndText = _vsTextView.GetWindowHandle();

			// The code window, not the view, is the target for standard commands and status
			// queries; without IOleCommandTarget, ExecuteStandardCommand answers not supported and
			// QueryEditStatus reports false.
			_vsTextViewCommandTarget = _vsCodeView as IOleCommandTarget;

			SetupWndProc();
			ConnectToVsEventsInterface(_vsTextLines, typeof(IVsTextLinesEvents).GUID, ref _vsTextLinesEventsCke);
			ConnectToVsEventsInterface(_vsTextView, typeof(IVsTextViewEvents).GUID, ref _vsTextViewEventsCke);

			UpdateScrollBarsAppearance();

			_commandsHandler = new ShortcutCommandFilter(this);

			// Frame notifications such as OnClose arrive only when the frame supports
			// IVsWindowFrame2; otherwise the cookie stays zero and Dispose skips unadvising.
			IVsWindowFrame2 frame2 = docFrame as IVsWindowFrame2;
			if (frame2 != null)
			{
				frame2.Advise(this, out _vsFrameNotifyCke);
			}

			DiffPalette.Changed += new EventHandler(OnDiffColorsChanged);
			CompareOptionsBase options = GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>();
			options.OptionChanged += new CompareOptionsChangeEventHandler(OnOptionChanged);
		}

		/// <summary>
		/// Lets callers outside the filter run the Alt shortcut action mapped to a VS command;
		/// false when there is no mapping or no matching key binding.
		/// </summary>
		internal bool ExecuteOverridenCommand(Guid guidCmdGroup, uint nCmdId)
		{
			return _commandsHandler.TryRunShortcutAction(guidCmdGroup, nCmdId);
		}

		/// <summary>
		/// Sends a command to the code window with no input or output arguments.
		/// </summary>
		internal int ExecuteStandardCommand(Guid guid, uint nCmdId)
		{
			if (_vsTextViewCommandTarget == null)
				return OLECMDERR_E_NOTSUPPORTED;
			// The outlining command is answered S_OK without reaching the code window when the
			// region scanner already has regions; with null or empty regions it is passed on.
			if (guid == VsMenus.guidStandardCommandSet2K && nCmdId == OutliningCmdId)
			{
				IList<ICollapsableRegion> regions = GetCollapsableRegions();
				if (regions != null && regions.Count > 0)
					return VSConstants.S_OK;
			}
			return _vsTextViewCommandTarget.Exec(ref guid, nCmdId, 0, IntPtr.Zero, IntPtr.Zero);
		}

		/// <summary>
		/// These three raise the collapse and scan events with empty arguments and do nothing when
		/// there are no subscribers.
		/// </summary>
		internal void OnBeforeCollapseChanged()
		{
			if (_beforeCollapseChangedHandler != null)
				_beforeCollapseChangedHandler(this, EventArgs.Empty);
		}

		internal void OnAfterCollapseChanged()
		{
			if (_afterCollapseChangedHandler != null)
				_afterCollapseChangedHandler(this, EventArgs.Empty);
		}

		internal void OnRegionScanCompleted()
		{
			if (_regionScanCompletedHandler != null)
				_regionScanCompletedHandler(this, EventArgs.Empty);
		}

		/// <summary>
		/// The delegate is built and stored in a field first, then installed with SetWindowLong,
		/// which hands back the previous procedure for chaining. Messages are intercepted only to
		/// draw the overlay, report mouse actions and relayout the scroll bars; everything else
		/// goes to the old procedure.
		/// </summary>
		protected virtual void SetupWndProc()
		{
			_newWndProc = delegate(IntPtr hWndParam, int msg, IntPtr wParam, IntPtr lParam)
				{
					IntPtr result;
					try
					{
						switch (msg)
						{
							// Puts the old procedure back before the window is destroyed so no
							// later call reaches the delegate; the message itself is still chained
							// below.
							case WM_DESTROY:
								UnsafeNativeHelper.SetWindowLong(_hWndText, GWL_WNDPROC, _textViewWindowProc); 
								break;
							case WM_PAINT:
								NativeMethods.RECT rect = new NativeMethods.RECT();
								UnsafeNativeMethods.GetWindowRect(_hWndText, ref rect);
								// The overlay path runs only with a TextPainted subscriber and a
								// window of non-zero width and height; otherwise painting falls
								// through to the old procedure.
								if (_paintHandler != null && rect.top != rect.bottom && rect.left != rect.right)
								{
									// Invalidating the whole window first makes BeginPaint's
									// region cover everything, since the buffer is drawn and
									// rendered in full.
									UnsafeNativeMethods.InvalidateRect(hWndParam, IntPtr.Zero, true);
									NativeMethods.PAINTSTRUCT ps = new NativeMethods.PAINTSTRUCT();
									UnsafeNativeMethods.BeginPaint(hWndParam, ref ps);
									IntPtr callWndProcResult = new IntPtr(-1);
									// The buffer is sized from the window rectangle, which is in
									// screen coordinates, so only its width and height are used.
									BufferedGraphics bufferedGraphics = BufferedGraphicsManager.Current.Allocate(ps.hdc, new System.Drawing.Rectangle(0, 0, rect.right - rect.left, rect.bottom - rect.top));
									try
									{
										IntPtr hdc = bufferedGraphics.Graphics.GetHdc();
										// Two marker pixels are written before the view is asked
										// to print itself; if WM_PRINT leaves both unchanged,
										// nothing was drawn into the buffer.
										UnsafeNativeMethods.SetPixel(hdc, 0, 0, 4609073);
										UnsafeNativeMethods.SetPixel(hdc, 0, 1, 9913109);
										try
										{
											UnsafeNativeMethods.SendMessage(_hWndText, WM_PRINT, (int)hdc, PRF_NONCLIENT | PRF_CLIENT | PRF_ERASEBKGND | PRF_CHILDREN);
											// A change to either marker means the print worked, so
											// callWndProcResult becomes zero, which selects the
											// overlay branch in the finally block.
											if (UnsafeNativeMethods.GetPixel(hdc, 0, 0) != 4609073 || UnsafeNativeMethods.GetPixel(hdc, 0, 1) != 9913109)
												callWndProcResult = IntPtr.Zero;
										}
										finally
										{
											// The HDC is released before either branch below uses
											// the Graphics object again.
											bufferedGraphics.Graphics.ReleaseHdc();

											if (callWndProcResult != IntPtr.Zero)
											{
												// Fallback when printing drew nothing: the old
												// procedure paints the window as usual and no
												// overlay is drawn.
												callWndProcResult = UnsafeNativeMethods.CallWindowProc(_textViewWindowProc, hWndParam, msg, wParam, lParam);
											}
											else
											{
												try
												{
													// Handlers draw onto a buffer that already holds the
													// printed text; their exceptions are logged so the
													// buffer is still rendered to the window.
													_paintHandler(this, new PaintEventArgs(bufferedGraphics.Graphics, System.Drawing.Rectangle.Empty));
												}
												catch (Exception ex)
												{
													Tracer.WriteError(ex);
												}
												bufferedGraphics.Render();
											}
										}
									}
									finally
									{
										if (bufferedGraphics != null) ((IDisposable)bufferedGraphics).Dispose();
									}
									UnsafeNativeMethods.EndPaint(hWndParam, ref ps);
									// The message has been painted by one of the two branches, so
									// the chaining after the switch is skipped.
									return callWndProcResult;
								}
								break;
							// Mouse messages raise MouseAction with the cursor's screen position
							// from Control.MousePosition, not from lParam; a handler that sets
							// Handled swallows the message so the view never sees it.
							case WM_MOUSEMOVE:
								if (OnMouseAction(new TextMouseEventArgs(TextMouseAction.MouseMove, MouseButtons.Left, false,
									Control.MousePosition.X, Control.MousePosition.Y)))
								{
									return IntPtr.Zero;
								}
								break;
							case WM_LBUTTONDOWN:
							case WM_LBUTTONUP:
                                {
                                    // Down and up share one branch; the message number selects the
                                    // action and the button is fixed by the case.
                                    TextMouseAction actionType = msg == WM_LBUTTONDOWN ? TextMouseAction.MouseDown : TextMouseAction.MouseUp;
                                    if (OnMouseAction(new TextMouseEventArgs(actionType, MouseButtons.Left, false, System.Windows.Forms.Control.MousePosition.X, System.Windows.Forms.Control.MousePosition.Y)))
                                    {
                                        return IntPtr.Zero;
                                    }
                                    break;
                                }
							case WM_RBUTTONDOWN:
							case WM_RBUTTONUP:
                                {
                                    TextMouseAction actionType = msg == WM_RBUTTONDOWN ? TextMouseAction.MouseDown : TextMouseAction.MouseUp;
                                    if (OnMouseAction(new TextMouseEventArgs(actionType, MouseButtons.Right, false, System.Windows.Forms.Control.MousePosition.X, System.Windows.Forms.Control.MousePosition.Y)))
                                    {
                                        return IntPtr.Zero;
                                    }
                                    break;
                                }
							case WM_LBUTTONDBLCLK:
								if (OnMouseAction(new TextMouseEventArgs(TextMouseAction.DoubleClick, MouseButtons.Left, false,
									Control.MousePosition.X, Control.MousePosition.Y)))
								{
									return IntPtr.Zero;
								}
								break;
							// Geometry changes refresh the cached client rectangle and move the
							// scroll bars before the old procedure handles the message.
							case WM_MOVE:
							case WM_SIZE:
							case WM_WINDOWPOSCHANGED:
								UnsafeNativeMethods.GetClientRect(_hWndText, ref _clientRectangle);
								UpdateScrollBarsAppearance();
								break;
						}

						// Messages not swallowed above reach the original procedure, and its
						// result is returned.
						result = UnsafeNativeMethods.CallWindowProc(_textViewWindowProc, hWndParam, msg, wParam, lParam);

					}
					catch (Exception ex)
					{
						// An exception is reported with the message number, and the message counts
						// as handled: zero is returned and the old procedure is not called.
						VsOperationFailedProvider.HandleException(ResourceStrings.ResolveString(-971273889) + msg.ToString(), ex);
						return IntPtr.Zero;
					}
					return result;
				};

			_textViewWindowProc = UnsafeNativeHelper.SetWindowLong(_hWndText, GWL_WNDPROC, _newWndProc); 
		}

		/// <summary>
		/// Converts view exceptions for positions it cannot map into failure HRESULTs, so
		/// PosToClient can fall back instead of throwing.
		/// </summary>
		protected virtual int GetPointOfLineColumn(IVsTextView textView, int line, int column, POINT[] olept)
		{
			try
			{
				return textView.GetPointOfLineColumn(line, column, olept);
			}
			catch (InvalidOperationException)
			{
				return VSConstants.E_FAIL;
			}
			catch (ArgumentOutOfRangeException)
			{
				return VSConstants.E_INVALIDARG;
			}
		}
		
		/// <summary>
		/// Undoes the constructor's work. _disposed is set before anything else, so a second call,
		/// including one from a Closed handler, returns at once. The command filter is disposed
		/// while the view reference is still set because it removes itself from the view's chain,
		/// and the window procedure is restored before the handle is cleared. Closed is raised
		/// last; an exception in any step is logged and skips the steps after it.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (_disposed)
				return;
			_disposed = true;
			try
			{
				DiffPalette.Changed -= new EventHandler(OnDiffColorsChanged);
				CompareOptionsBase options = GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>();
				options.OptionChanged -= new CompareOptionsChangeEventHandler(OnOptionChanged);
				if (_vsFrameNotifyCke != 0)
				{
					(_vsFrame as IVsWindowFrame2).Unadvise(_vsFrameNotifyCke);
					_vsFrameNotifyCke = 0;
				}
				// Clearing HiddenRanges invalidates the regions this adapter added; with an empty
				// list the setter returns before touching the buffer, which is nulled just after.
				VsHiddenTextObserver.ReleaseObserver(this);
				_regionScanner = null;
				HiddenRanges = new BlockScope[0];
				DisconnectFromVsEventsInterface(_vsTextLines, typeof(IVsTextLinesEvents).GUID, ref _vsTextLinesEventsCke);
				_vsTextLinesEventsCke = 0;
				_vsTextLines = null;

				DisconnectFromVsEventsInterface(_vsTextView, typeof(IVsTextViewEvents).GUID, ref _vsTextViewEventsCke);
				_vsTextViewEventsCke = 0;
				
				_commandsHandler.Dispose();

				if (_cornerPanel != null)
				{
					_cornerPanel.Dispose();
				}
				UnsafeNativeHelper.SetWindowLong(_hWndText, GWL_WNDPROC, _textViewWindowProc);
				_vsCodeView = null;
				_vsTextViewCommandTarget = null;
				_vsTextView = null;
				_vsFrame = null;
				_hWndText = IntPtr.Zero;

				if (_closeEventHandler != null)
				{
					_closeEventHandler(this, EventArgs.Empty);
				}
			}
			catch (Exception ex)
			{
				Tracer.WriteError(ex);
			}
		}

		/// <summary>
		/// Returns whether a subscriber marked the event handled; false with no subscribers, so the
		/// window procedure chains the message.
		/// </summary>
		protected bool OnMouseAction(TextMouseEventArgs e)
		{
			if (_mouseActionHandler != null)
			{
				_mouseActionHandler(this, e);
				return e.Handled;
			}
			return false;
		}

		/// <summary>
		/// Exceptions from subscribers are reported here instead of flowing back into the VS event
		/// callback.
		/// </summary>
		protected void OnCaretPositionChanged()
		{
			try
			{
				if (_caretPositionChangedHandler != null)
				{
					_caretPositionChangedHandler(this, EventArgs.Empty);
				}
			}
			catch (Exception ex)
			{
				VsOperationFailedProvider.HandleException(ex);
			}
		}

		/// <summary>
		/// Any options change re-runs the scroll bar layout, because the move-scroll-bars option is
		/// read there.
		/// </summary>
		private void OnOptionChanged(Object o, System.EventArgs args)
		{
			UpdateScrollBarsAppearance();
		}

		/// <summary>
		/// Palette changes only invalidate the view; the repaint then goes through the overlay
		/// path.
		/// </summary>
		private void OnDiffColorsChanged(Object o, System.EventArgs args)
		{
			Redraw(false);
		}

		/// <summary>
		/// Advises this object on the connection point of the given events interface and stores the
		/// cookie. Returns true without advising again when the cookie is already set, and false
		/// when the object is null, is not a connection point container or has no matching point.
		/// </summary>
		private bool ConnectToVsEventsInterface(Object o, System.Guid iid, ref uint cke)
		{
			if (null == o)
				return false;
			if (cke != 0)
				return true;

			IConnectionPointContainer cpc = o as IConnectionPointContainer;
			if (null == cpc)
				return false;

			IConnectionPoint cp = null;
			cpc.FindConnectionPoint(ref iid, out cp);

			if (null == cp)
				return false;

			cp.Advise(this, out cke);
			return (cke != 0);
		}

		/// <summary>
		/// Unadvises only when connected; errors are swallowed and the cookie is reset to zero in
		/// every case, so a later connect would advise again.
		/// </summary>
		private void DisconnectFromVsEventsInterface(Object o, System.Guid iid, ref uint cke)
		{
			try
			{
				if (null != o && cke != 0)
				{
					IConnectionPointContainer cpc = o as IConnectionPointContainer;
					if (null != cpc)
					{
						IConnectionPoint cp = null;
						cpc.FindConnectionPoint(ref iid, out cp);

						if (null != cp)
						{
							cp.Unadvise(cke);
						}
					}
				}
				return;
			}
			catch
			{
				return;
			}
			finally
			{
				cke = 0;
			}
		}

		/// <summary>
		/// Queries the code window for one command and returns true only when the query succeeds,
		/// the command is supported and at least one requested flag bit is set; asking for
		/// OLECMDF_LATCHED on the word-wrap command is true only while that toggle is on.
		/// </summary>
		private bool QueryEditStatus(Guid cmdGuid, int cmdID, OLECMDF flags)
		{
			int hr = VSConstants.E_FAIL;
			Guid guidCmdGroup = cmdGuid;
			OLECMD[] cmdMultiArray = new OLECMD[1];
			cmdMultiArray[0].cmdID = (uint)cmdID;
			cmdMultiArray[0].cmdf = 0;

			if (null != _vsTextViewCommandTarget)
				hr = _vsTextViewCommandTarget.QueryStatus(ref guidCmdGroup, (uint)1, cmdMultiArray, IntPtr.Zero);

			if (hr == VSConstants.S_OK && (cmdMultiArray[0].cmdf & (uint)OLECMDF.OLECMDF_SUPPORTED) != 0 && (cmdMultiArray[0].cmdf & (uint)flags) != 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Drops the cached text before subscribers run, so a handler that reads Text gets the new
		/// buffer content.
		/// </summary>
		private void _OnTextChanged(TextChangedEventArgs e)
		{
			_text = null;
			
			if (_textChangedHandler != null)
				_textChangedHandler(this, e);
		}
				
		public IVsTextLines DocData
		{
			get { return _vsTextLines; }
		}

		public IVsCodeWindow DocView
		{
			get { return _vsCodeView; }
		}

		public IVsWindowFrame DocFrame
		{
			get { return _vsFrame; }
		}
		
		public IServiceProvider ServiceProvider
		{
			get { return _serviceProvider; }
		}

		/// <summary>
		/// Protected hooks that derived adapters can override; their values are returned through
		/// GetProperty.
		/// </summary>
		protected virtual Size ClientSize
		{
			get { return _clientRectangle.Size; }
		}

		protected virtual System.Windows.Forms.ScrollBars VisibleScrollBars
		{
			get { return _visibleScrollBars; }
		}

		/// <summary>
		/// When true, SetScrollPosition centres the requested vertical line instead of setting the
		/// scroll position.
		/// </summary>
		protected virtual bool IsVerticalScrollBarInChars
		{
			get { return false; }
		}

		protected virtual bool IsCaretChangedAfterModifications
		{
			get { return true; }
		}

		protected IVsTextView TextView
		{
			get { return _vsTextView; }
		}

		/// <summary>
		/// Palette whose Changed event triggers a redraw; the constructor and Dispose both
		/// subscribe through this same property.
		/// </summary>
		protected virtual IDiffPalette DiffPalette
		{
			get { return GdiPlusDiffPalette.Instance; }
		}

		protected bool IsVerticalLeftScrollBar
		{
			get
			{
				return (_scrollBars & Devart.Shell.ScrollBars.VerticalLeft) != 0;
			}
		}

		protected bool MoveScrollBars
		{
			get
			{
				return GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>().MoveScrollbars;
			}
		}

		/// <summary>
		/// Reads the latched state of the word-wrap toggle when an active document with a name
		/// exists; otherwise, or on error, the last known value is returned. The setter runs the
		/// toggle only when the current state differs, so setting the same value twice toggles
		/// once.
		/// </summary>
		protected bool WordWrap
		{
			get
			{
				try
				{
					EnvDTE.Document document = VsDocumentUtils.ActiveDocument;
					if (document != null && document.FullName != null)
					{
						_isWordWrap = QueryEditStatus(VsMenus.guidStandardCommandSet2K,
							ToggleWordWrapCmdId, OLECMDF.OLECMDF_LATCHED);
					}
				}
				catch (Exception ex)
				{
					Tracer.WriteError(ex);
				}
				return _isWordWrap;
			}
			set
			{
				if (WordWrap != value)
				{
					ExecuteStandardCommand(VsMenus.guidStandardCommandSet2K,
						ToggleWordWrapCmdId);
				}
			}
		}

		/// <summary>
		/// Requested on first use and never after dispose, so code that uses it must accept null.
		/// </summary>
		private VsHiddenTextObserver RegionScanner
		{
			get
			{
				if (_regionScanner == null && !_disposed)
				{
					_regionScanner = VsHiddenTextObserver.RequestObserver(this);
				}
				return _regionScanner;
			}
		}

		/// <summary>
		/// Created on first use; adding or removing a control re-runs the scroll bar layout,
		/// because the panel's height comes from its controls.
		/// </summary>
		protected Panel CornerPanel
		{
			get
			{
				if (_cornerPanel == null)
				{
					_cornerPanel = new Panel();
					_cornerPanel.BackColor = SystemColors.Control;
					_cornerPanel.ControlAdded += new ControlEventHandler(OnCornerPanelControlChanged);
					_cornerPanel.ControlRemoved += new ControlEventHandler(OnCornerPanelControlChanged);
				}
				return _cornerPanel;
			}
		}

		/// <summary>
		/// Sum of the heights of the corner panel's controls, zero when the panel was never
		/// created; two controls of 20 and 18 pixels give 38.
		/// </summary>
		protected int GetCornerControlsHeight()
		{
			int result = 0;
			if (_cornerPanel != null)
			{
				foreach (Control control in _cornerPanel.Controls)
				{
					result += control.Height;
				}
			}
			return result;
		}

		/// <summary>
		/// Finds the scroll bars among the child windows of the text view's parent and records
		/// which are visible. With the move-scroll-bars option on, and corner controls present or
		/// the vertical bar set to the left, it moves the text view, the vertical bar, the bottom
		/// bar and the corner panel. Rectangles come from GetWindowRect in screen coordinates, so
		/// only their widths and heights serve as sizes.
		/// </summary>
		protected virtual void UpdateScrollBarsAppearance()
		{
			IntPtr editorHwnd = UnsafeNativeMethods.GetParent(_hWndText);

			Dictionary<IntPtr, NativeMethods.RECT> childWindows = GetChildWindows(editorHwnd);

			IntPtr verticalScrollBar = IntPtr.Zero, bottomScrollBar = IntPtr.Zero;
			StringBuilder className = new StringBuilder(10);
			foreach (IntPtr ptr in childWindows.Keys)
			{
				UnsafeNativeMethods.GetClassName(ptr, className, className.Capacity);
				if (className.ToString() == ResourceStrings.ResolveString(-971273911))
				{
					// A window with the SBS_VERT style is the vertical bar; a second matching
					// window without that style moves the one seen before into the vertical slot
					// and takes the bottom slot itself.
					if ((UnsafeNativeMethods.GetWindowLong(ptr, GWL_STYLE) & SBS_VERT) != 0)
					{
							verticalScrollBar = ptr;
					}
					else
					{
						if (bottomScrollBar != IntPtr.Zero)
						{
							verticalScrollBar = bottomScrollBar;
						}
						bottomScrollBar = ptr;
					}
				}
			}
			
			// _visibleScrollBars is rebuilt from what was found: Horizontal when a bottom bar
			// exists, plus Vertical when a vertical one does.
			if (bottomScrollBar == IntPtr.Zero)
			{
				_visibleScrollBars = System.Windows.Forms.ScrollBars.None;
			}
			else
			{
				_visibleScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
			}
			if (verticalScrollBar != IntPtr.Zero)
			{
				_visibleScrollBars |= System.Windows.Forms.ScrollBars.Vertical;
			}

			// With the option off, the layout is undone only once after a previous move: the
			// corner panel is hidden and a WM_SIZE with the current client size makes the editor
			// lay out its children again.
			if (!MoveScrollBars)
			{
				if (_movingScrollBars)
				{
					_movingScrollBars = false;
					if (_cornerPanel != null)
						_cornerPanel.Visible = false;

					System.Drawing.Rectangle rect = System.Drawing.Rectangle.Empty;
					UnsafeNativeMethods.GetClientRect(editorHwnd, ref rect);

					int width = rect.Width - rect.Left;
					int height = rect.Height - rect.Top;

					// lParam packs the height into the high word and the width into the low word;
					// for 800 by 600 that is 600 * 65536 + 800 = 39322400.
					UnsafeNativeMethods.SendMessage(editorHwnd, WM_SIZE, 0, height * 65536 + width);
				}
			}
			else
			{
				_movingScrollBars = true;
				int cornerPanelHeight = GetCornerControlsHeight();
				if (cornerPanelHeight > 0 || IsVerticalLeftScrollBar)
				{
					// Nothing is placed beside a vertical bar that is not shown, so the corner
					// panel is hidden and the layout stops.
					if ((_visibleScrollBars & System.Windows.Forms.ScrollBars.Vertical) == 0)
					{
						if (_cornerPanel != null) _cornerPanel.Visible = false;
						return;
					}

					// With the bar on the left, the text view is shifted right by the bar's width
					// at the top of its parent, keeping its size.
					if (IsVerticalLeftScrollBar)
					{
						UnsafeNativeMethods.SetWindowPos(_hWndText, new IntPtr(0), childWindows[verticalScrollBar].right - childWindows[verticalScrollBar].left, 0, childWindows[_hWndText].right - childWindows[_hWndText].left, childWindows[_hWndText].bottom - childWindows[_hWndText].top, SWP_NOZORDER);
					}
					else
					{
						// With the bar on the right, a text view that sits right of its parent's
						// left edge, as after a left layout, is moved back to x = 0.
						IntPtr handle = UnsafeNativeMethods.GetParent(_hWndText);
						Point point = new Point(childWindows[_hWndText].left, childWindows[_hWndText].top);
						UnsafeNativeMethods.ScreenToClient(handle, ref point);
						if (point.X > 0)
						{
							UnsafeNativeMethods.SetWindowPos(_hWndText, new IntPtr(0), 0, 0, childWindows[_hWndText].right - childWindows[_hWndText].left, childWindows[_hWndText].bottom - childWindows[_hWndText].top, SWP_NOZORDER);
						}
					}
					

					// The X of the vertical bar is zero on the left and the text view's width on
					// the right; its height is the text view's height minus the corner controls. A
					// 600 by 400 view with 40 pixels of corner controls on the right puts the bar
					// at x = 600 with height 360, and the panel at (600, 360).
					int bottomScrollBarLeft = IsVerticalLeftScrollBar ? 0 : childWindows[_hWndText].right - childWindows[_hWndText].left;
					int bottomScrollBarTop =  childWindows[_hWndText].bottom - childWindows[_hWndText].top - cornerPanelHeight;

					UnsafeNativeMethods.SetWindowPos(verticalScrollBar, new IntPtr(0), bottomScrollBarLeft, 0, childWindows[verticalScrollBar].right - childWindows[verticalScrollBar].left, bottomScrollBarTop, SWP_NOZORDER);

					// The bottom bar is moved only in the left layout, to start after the vertical
					// bar just below the text view, keeping its size.
					bool moveBottomScrollBar = IsVerticalLeftScrollBar && bottomScrollBar != IntPtr.Zero;

					if (moveBottomScrollBar)
					{
						UnsafeNativeMethods.SetWindowPos(bottomScrollBar, new IntPtr(0), childWindows[verticalScrollBar].right - childWindows[verticalScrollBar].left, childWindows[_hWndText].bottom - childWindows[_hWndText].top, childWindows[bottomScrollBar].right - childWindows[bottomScrollBar].left, childWindows[bottomScrollBar].bottom - childWindows[bottomScrollBar].top, SWP_NOZORDER);
					}

					// The panel fills the space under the vertical bar: as wide as the bar, and as
					// tall as the corner controls plus the bottom bar's height when that bar was
					// moved.
					if (moveBottomScrollBar || cornerPanelHeight > 0)
					{
						CornerPanel.Location = new Point(bottomScrollBarLeft, bottomScrollBarTop);
						CornerPanel.Size = new Size(childWindows[verticalScrollBar].right - childWindows[verticalScrollBar].left, (moveBottomScrollBar? childWindows[bottomScrollBar].bottom - childWindows[bottomScrollBar].top : 0) + cornerPanelHeight);
					
						if (editorHwnd != IntPtr.Zero)
						{
							// Reparenting the panel's handle into the editor window makes it a
							// sibling of the native scroll bars, so the location above is in that
							// window's client area.
							UnsafeNativeMethods.SetParent(_cornerPanel.Handle, editorHwnd);
						}
						CornerPanel.Visible = true;
					}
					else
					{
						if (_cornerPanel != null) _cornerPanel.Visible = false;
					}
				}
			}
		}

		/// <summary>
		/// Estimates the top of the line just past the scroll range as the line height times the
		/// lines from the first visible one to maximum + 1; height 16, maximum 99 and position 90
		/// give y = 16 * 10 = 160. A failed line height of -1 gives Point.Empty.
		/// </summary>
		protected virtual Point CalculateLastLinePositionInternal()
		{
			double lineHeight = GetLineHeight();
			if (lineHeight >= 0)
			{
				int minimum, maximum, position, visibleUnits;
				GetScrollInfo(true, out minimum, out maximum, out position, out visibleUnits);

				return new Point(0, (int)(lineHeight * (maximum + 1 - position)));
			}
			return Point.Empty;
		}

		/// <summary>
		/// Collects every descendant of the given window with its screen rectangle. The dictionary
		/// reaches the callback through a GCHandle passed as lParam, and the handle is freed in
		/// finally even if the callback throws.
		/// </summary>
		private Dictionary<IntPtr, NativeMethods.RECT> GetChildWindows(IntPtr windowHandle)
		{
			Dictionary<IntPtr, NativeMethods.RECT> childWindows = new Dictionary<IntPtr, NativeMethods.RECT>();
			GCHandle rootHandle = GCHandle.Alloc(childWindows);
			try
			{
				UnsafeNativeMethods.EnumWindowsCallback3 callback =
					delegate(IntPtr hwnd, IntPtr pointer)
					{
						GCHandle objHandle = GCHandle.FromIntPtr(pointer);
						Dictionary<IntPtr, NativeMethods.RECT> list = objHandle.Target as Dictionary<IntPtr, NativeMethods.RECT>;
						if (list == null)
						{
							throw new InvalidCastException(ResourceStrings.ResolveString(-971273863));
						}

						NativeMethods.RECT rect = new NativeMethods.RECT();
						UnsafeNativeMethods.GetWindowRect(hwnd, ref rect);
						list.Add(hwnd, rect);
						return true;
					};

				UnsafeNativeMethods.EnumChildWindows(windowHandle, callback, GCHandle.ToIntPtr(rootHandle));
			}
			finally
			{
				if (rootHandle.IsAllocated)
					rootHandle.Free();
			}
			return childWindows;
		}

		private void OnCornerPanelControlChanged(Object o, ControlEventArgs args)
		{
			UpdateScrollBarsAppearance();
		}
		
		#region ITextEditor interface implementation
		
		/// <summary>
		/// Subscriptions to these four events are accepted and dropped, so adding a handler does
		/// not throw but it is never called.
		/// </summary>
		event KeyEventHandler ITextEditor.KeyUp
		{
			add
			{
				//events are not supported. commands should be used.
			}
			remove
			{
				//events are not supported. commands should be used.
			}
		}

		event KeyEventHandler ITextEditor.KeyDown
		{
			add
			{
				//events are not supported. commands should be used.
			}
			remove
			{
				//events are not supported. commands should be used.
			}
		}

		event EventHandler ITextEditor.KeyPressed
		{
			add
			{
				//events are not supported. commands should be used.
			}
			remove
			{
				//events are not supported. commands should be used.
			}
		}

		event EventHandler<StringEventArgs> ITextEditor.Pasted
		{
			add
			{
				//events are not supported. commands should be used.
			}
			remove
			{
				//events are not supported. commands should be used.
			}
		}

		/// <summary>
		/// Members with no counterpart on the VS view throw NotSupportedException on every call, so
		/// code that works with this adapter must not call them.
		/// </summary>
		public string CurrentWord
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public IDocument Document
		{
			get
			{
				throw new NotSupportedException();
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		public object UndoManager
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public System.Drawing.Point OffsetToLineColumn(int offset)
		{
			throw new NotSupportedException();
		}

		public int LineColumnToOffset(int line, int column)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Events keep explicit delegate fields so the adapter can raise them from VS callbacks and
		/// from the window procedure.
		/// </summary>
		private TextChangedEventHandler _textChangedHandler;
		public event TextChangedEventHandler TextChanged
		{
			add 
			{
				_textChangedHandler = (TextChangedEventHandler)Delegate.Combine(_textChangedHandler, value);
			}
			remove
			{
				_textChangedHandler = (TextChangedEventHandler)Delegate.Remove(_textChangedHandler, value);
			}
		}

		private EventHandler _caretPositionChangedHandler;
		public event EventHandler CaretPositionChanged
		{
			add
			{
				_caretPositionChangedHandler = (EventHandler)Delegate.Combine(_caretPositionChangedHandler, value);
			}
			remove
			{
				_caretPositionChangedHandler = (EventHandler)Delegate.Remove(_caretPositionChangedHandler, value);
			}
		}

		private EventHandler<TextMouseEventArgs> _mouseActionHandler;
		public event EventHandler<TextMouseEventArgs> MouseAction
		{
			add
			{
				_mouseActionHandler = (EventHandler<TextMouseEventArgs>)Delegate.Combine(_mouseActionHandler, value);
			}
			remove
			{
				_mouseActionHandler = (EventHandler<TextMouseEventArgs>)Delegate.Remove(_mouseActionHandler, value);
			}
		}

		private PaintEventHandler _paintHandler;
		public event PaintEventHandler TextPainted
		{
			add 
			{
				_paintHandler = (PaintEventHandler)Delegate.Combine(_paintHandler, value);
			}
			remove
			{
				_paintHandler = (PaintEventHandler)Delegate.Remove(_paintHandler, value);
			}
		}

		private ScrollChangesEventHandler _scrollChangedHandler;
		public event ScrollChangesEventHandler ScrollChanged
		{
			add 
			{
				_scrollChangedHandler = (ScrollChangesEventHandler)Delegate.Combine(_scrollChangedHandler, value);
			}
			remove
			{
				_scrollChangedHandler = (ScrollChangesEventHandler)Delegate.Remove(_scrollChangedHandler, value);
			}
		}

		/// <summary>
		/// X is the column and Y the line, the reverse of the VS call's argument order; both are -1
		/// when there is no view or the call throws.
		/// </summary>
		public System.Drawing.Point CaretPosition
		{
			get
			{
				int iLine = -1, iLinePos = -1;
				if (_vsTextView != null)
				{
					try
					{
						_vsTextView.GetCaretPos(out iLine, out iLinePos);
					}
					catch
					{
					}
				}
				return new System.Drawing.Point(iLinePos, iLine);
			}
			// Y is passed as the line and X as the column; nothing happens once the view is gone.
			set
			{
				if (_vsTextView == null)
				{
					return;
				}
				_vsTextView.SetCaretPos(value.Y, value.X);
			}
		}
		
		/// <summary>
		/// Derived from Text, so it may read the whole buffer when the cache is stale.
		/// </summary>
		public int TextLength
		{
			get { return Text.Length; }
		}

		public bool IsEmpty
		{
			get { return TextLength == 0; }
		}
		
		/// <summary>
		/// Empty when there is no view.
		/// </summary>
		public String SelectedText
		{
			get
			{
				string s = String.Empty;
				if (_vsTextView != null)
				{
					_vsTextView.GetSelectedText(out s);
				}
				return s;
			}
		}

		public System.Drawing.Rectangle Selection
		{
			get
			{
				if (_vsTextView != null)
				{
					int nAnchorLine, nAnchorCol, nEndLine, nEndCol;

					System.Drawing.Rectangle selectionRectangle = new System.Drawing.Rectangle();
					try
					{
						if (_vsTextView.GetSelection(out nAnchorLine, out nAnchorCol, out nEndLine, out nEndCol) != 0)
						{
							return System.Drawing.Rectangle.Empty;
						}
					}
					catch (InvalidOperationException)
					{
						return System.Drawing.Rectangle.Empty;
					}

					if (nAnchorLine > nEndLine)
						selectionRectangle = new System.Drawing.Rectangle(nEndCol, nEndLine, nAnchorCol - nEndCol, nAnchorLine - nEndLine);
					else
						selectionRectangle = new System.Drawing.Rectangle(nAnchorCol, nAnchorLine, nEndCol - nAnchorCol, nEndLine - nAnchorLine);
					return selectionRectangle;
				}
				return System.Drawing.Rectangle.Empty;
			}
			set
			{
				if (_vsTextView != null)
				{
					if (Selection.Size.IsEmpty && value.Size.IsEmpty)
					{
						return;
					}
					_vsTextView.SetSelection(value.Top, value.Left, value.Bottom, value.Right);
				}
			}
		}

		/// <summary>
		/// Dirty state comes from the buffer's IVsPersistDocData; a buffer without it reports
		/// false. Setting is not supported.
		/// </summary>
		public bool Modified
		{
			get
			{
				if (DocData is IVsPersistDocData)
				{
					
					int pfDirty = 0;
					(DocData as IVsPersistDocData).IsDocDataDirty(out pfDirty);
					if (pfDirty != 0)
						return true;
					else
						return false;
				}
				else
					return false;
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// True only when the read-only bit is set in the buffer's state flags; false without a
		/// buffer.
		/// </summary>
		public bool ReadOnly 
		{ 
			get
			{
				uint pdwReadOnly;
				
				if (DocData != null)
				{
					DocData.GetStateFlags(out pdwReadOnly);

					if ((pdwReadOnly & ReadOnlyStateFlag) == ReadOnlyStateFlag)
						return true;
				}

				return false;
			}
			// Changes only the read-only bit and keeps the other flags: 6 becomes 7 when set, and
			// 7 becomes 6 when cleared.
			set
			{
				if (DocData != null)
				{
					uint flags;
					DocData.GetStateFlags(out flags);
					DocData.SetStateFlags(value ? (flags | ReadOnlyStateFlag) : (flags & ~ReadOnlyStateFlag));
				}
			}
		}

		/// <summary>
		/// Zero when the buffer is gone.
		/// </summary>
		public int LinesCount 
		{ 
			get
			{
				int count = 0;
				
				if (DocData != null)
				{
					DocData.GetLineCount(out count);
				}
				
				return count; 
			}
		}

		/// <summary>
		/// Reads the whole buffer once and caches it until the next line change, copying the
		/// characters into a new string pinned for the call, sized by GetSize. If either call
		/// fails, an empty string is cached until the buffer changes again; without a buffer an
		/// empty string is returned and nothing is cached.
		/// </summary>
		public string Text 
		{ 
			get
			{
				if (DocData == null)
				{
					return string.Empty;
				}
				
				if (_text == null)
				{
					_text = string.Empty;

					IVsTextStream textStream = DocData as IVsTextStream;
					if (textStream != null)
					{
						lock (textStream)
						{
							int length;
							if (textStream.GetSize(out length) == VSConstants.S_OK)
							{
								string text = new string('\0', length);
								GCHandle handle = GCHandle.Alloc(text, GCHandleType.Pinned);
								int hr = textStream.GetStream(0, length, handle.AddrOfPinnedObject());
								handle.Free();

								if (hr == VSConstants.S_OK)
								{
									_text = text;
								}
							}
						}
					}
				}
				return _text;
			}
			set
			{
				ReplaceText(new System.Drawing.Point(0, 0), new System.Drawing.Point(GetLineLength(LinesCount - 1), LinesCount), value);
			}
		}

		/// <summary>
		/// No marker collection is provided.
		/// </summary>
		public ITextMarkerCollection Markers
		{
			get
			{
				return null;
			}
		}

		public void ResetSelection()
		{
			this._vsTextView.ClearSelection(0);
		}

		/// <summary>
		/// Groups later buffer edits into one undo step until FinishCompoundAction, so calls must
		/// be paired. A null or empty name is replaced with a default resource string, and a buffer
		/// without IVsCompoundAction makes both calls do nothing.
		/// </summary>
		public void StartCompoundAction(string name)
		{
			IVsCompoundAction compoundAction = _vsTextLines as IVsCompoundAction;
			if (compoundAction == null)
				return;
			if (String.IsNullOrEmpty(name))
				name = ResourceStrings.ResolveString(-971273769);
			
			compoundAction.OpenCompoundAction(name);
		}

		public void FinishCompoundAction()
		{
			IVsCompoundAction compoundAction = _vsTextLines as IVsCompoundAction;
			if (compoundAction == null)
				return;
			compoundAction.CloseCompoundAction();
		}

		public string GetSpanText(Devart.Shell.TextSpan span)
		{
			string s = String.Empty;
			if (_vsTextView != null)
			{
				int count;
				_vsTextLines.GetLineCount(out count);
				if (span.Bottom >= count)
				{
					span.Bottom = count - 1;
					int textLength;
					_vsTextLines.GetLengthOfLine(span.Bottom, out textLength);
					span.Right = textLength;
				}
				
				try
				{
					_vsTextView.GetTextStream(span.Top, span.Left, span.Bottom, span.Right, out s);
				}
				catch (NullReferenceException)
				{
					s = String.Empty;
				}
			}
			return s;
		}

		/// <summary>
		/// Inserts at the buffer's last position through a zero-width ReplaceLines span. A
		/// read-only buffer is made writable first and stays writable. Returns false for no buffer,
		/// null or empty text, or a failed call; the BSTR is freed on each path that allocated it.
		/// </summary>
		public bool AppendText(string textToAppend)
		{
			bool result = false;
			if (DocData == null || String.IsNullOrEmpty(textToAppend))
				return result;
			IntPtr pBuffer = Marshal.StringToBSTR(textToAppend);
			if (pBuffer != IntPtr.Zero)
			{
				int lastLine, lastIndex;
				if (DocData.GetLastLineIndex(out lastLine, out lastIndex) == VSConstants.S_OK)
				{
					if (ReadOnly)
						ReadOnly = false;
					

					Microsoft.VisualStudio.TextManager.Interop.TextSpan[] changedSpanArr = new Microsoft.VisualStudio.TextManager.Interop.TextSpan[1];
					result = DocData.ReplaceLines(lastLine, lastIndex, lastLine, lastIndex, pBuffer, textToAppend.Length, changedSpanArr) == VSConstants.S_OK;
				}
				Marshal.FreeBSTR(pBuffer);
			}
			return result;
		}

		public bool ReplaceText(System.Drawing.Point startPosition, System.Drawing.Point endPosition, string replaceText)
		{
			bool result = false;
			IntPtr bufferText = Marshal.StringToBSTR(replaceText);
			if (bufferText == IntPtr.Zero)
				return result;
			int dataLinesCount = 0;
			DocData.GetLineCount(out dataLinesCount);

			if (endPosition.Y >= dataLinesCount)
				endPosition.Y = dataLinesCount - 1;

			int prevLength;
			DocData.GetLengthOfLine(startPosition.Y, out prevLength);
			if (startPosition.X > prevLength)
				startPosition.X = prevLength;

			DocData.GetLengthOfLine(endPosition.Y, out prevLength);
			if (endPosition.X > prevLength)
				endPosition.X = prevLength;

			Microsoft.VisualStudio.TextManager.Interop.TextSpan[] changedSpanArr = new Microsoft.VisualStudio.TextManager.Interop.TextSpan[1];

			result = DocData.ReplaceLines(startPosition.Y, startPosition.X, endPosition.Y, endPosition.X, bufferText, replaceText.Length, changedSpanArr) == VSConstants.S_OK;

			Marshal.FreeBSTR(bufferText);
			return result;
		}

		/// <summary>
		/// Client point of a line and column from the view. When the view cannot map it and the
		/// line is past the last one, the y is estimated from the scroll range; other failures give
		/// Point.Empty.
		/// </summary>
		public System.Drawing.Point PosToClient(int line, int column)
		{
			System.Drawing.Point result = Point.Empty;
			if (_vsTextView != null)
			{
				POINT[] pnts = new POINT[1];
				if (GetPointOfLineColumn(_vsTextView, line, column, pnts) >= VSConstants.S_OK)
				{
					result = new Point(pnts[0].x, pnts[0].y);
				}
				else
				{
					if (line >= LinesCount)
					{
						return CalculateLastLinePositionInternal();
					}
				}
			}
			return result;
		}

		/// <summary>
		/// (-1, -1) means the base adapter cannot map points to text positions; derived adapters
		/// can override it.
		/// </summary>
		public virtual System.Drawing.Point ClientToPos(int x, int y)
		{
			return new System.Drawing.Point(-1, -1);
		}
		
		/// <summary>
		/// -1 when the query fails and 0 when there is no view; CalculateLastLinePositionInternal
		/// treats only a negative value as failure.
		/// </summary>
		public virtual double GetLineHeight()
		{
			int canvasLineHeight = 0;
			if (_vsTextView != null)
			{
				if (ErrorHandler.Failed(_vsTextView.GetLineHeight(out canvasLineHeight)))
					return -1;
			}
			return canvasLineHeight;
		}

		/// <summary>
		/// Both conversions are relative to the text view window, not to the frame.
		/// </summary>
		public virtual System.Drawing.Point ClientToScreen(System.Drawing.Point point)
		{
			UnsafeNativeMethods.ClientToScreen(_hWndText, ref point);
			return point;
		}

		public virtual System.Drawing.Point ScreenToClient(System.Drawing.Point point)
		{
			UnsafeNativeMethods.ScreenToClient(_hWndText, ref point);
			return point;
		}

		/// <summary>
		/// The VS call returns the visible units before the first visible unit, so its last two
		/// outputs are bound to visibleUnits and position in that order. All outputs are zero when
		/// there is no view.
		/// </summary>
		public void GetScrollInfo(bool vertical, out int minimum, out int maximum, out int position, out int visibleUnits)
		{
			minimum = 0;
			maximum = 0;
			position = 0;
			visibleUnits = 0;

			if (_vsTextView == null)
			{
				return;
			}

			_vsTextView.GetScrollInfo(vertical ? SB_VERT : SB_HORZ, 
				out minimum, out maximum, out visibleUnits, out position);
		}

		/// <summary>
		/// When the vertical bar counts in characters, the requested line is centred with
		/// CenterLines instead of becoming the scroll position.
		/// </summary>
		public virtual void SetScrollPosition(bool vertical, int position)
		{
			if (_vsTextView == null)
			{
				return;
			}

			if (vertical && IsVerticalScrollBarInChars)
			{
				_vsTextView.CenterLines(position, 1);
				return;
			}
			
			_vsTextView.SetScrollPosition(vertical ? SB_VERT : SB_HORZ, position);
		}

		/// <summary>
		/// This adapter shows no dialog; Cancel is returned at once.
		/// </summary>
		public DialogResult ShowWinFormsDialog(Form dialog)
		{
			return DialogResult.Cancel;
		}

		/// <summary>
		/// The editor is Visual Studio's own window: it has no WinForms control and takes drops
		/// itself.
		/// </summary>
		public object DragDropTarget
		{
			get { return null; }
		}

		/// <summary>
		/// There is no WinForms control for the VS editor window.
		/// </summary>
		public Control Control
		{
			get { return null; }
		}

		/// <summary>The vertical scroll position, in lines.</summary>
		public int FirstVisibleLine
		{
			get
			{
				int minimum, maximum, position, visibleUnits;
				GetScrollInfo(true, out minimum, out maximum, out position, out visibleUnits);
				return position;
			}
			set { SetScrollPosition(true, value); }
		}

		/// <summary>
		/// Number of lines shown, taken as the vertical scroll bar's visible units.
		/// </summary>
		public int VisibleLinesCount
		{
			get
			{
				int minimum, maximum, position, visibleUnits;
				GetScrollInfo(true, out minimum, out maximum, out position, out visibleUnits);
				return visibleUnits;
			}
		}

		/// <summary>
		/// Y of the line's first column in view coordinates, including the past-the-end estimate
		/// from PosToClient.
		/// </summary>
		public int GetLineTop(int lineIndex)
		{
			return PosToClient(lineIndex, 0).Y;
		}

		/// <summary>
		/// Whole changed lines are drawn over the editor by the renderer, so only the changed
		/// characters go to an editor that highlights them itself.
		/// </summary>
		public void SetMarks(IList<Devart.Shell.TextEditor.TextMark> marks)
		{
			IDiffTagsSupport tagsSupport = this as IDiffTagsSupport;
			if (tagsSupport != null)
			{
				List<Devart.Shell.TextSpan> spans = new List<Devart.Shell.TextSpan>();
				foreach (Devart.Shell.TextEditor.TextMark mark in marks)
				{
					if (!mark.IsWholeLine)
						spans.Add(new Devart.Shell.TextSpan(mark.Column, mark.Line, mark.Column + mark.Length, mark.Line));
				}
				tagsSupport.SetDiffTags(spans);
			}
			Redraw(false);
		}

		public void SelectLines(int startLine, int lineCount)
		{
			Selection = new System.Drawing.Rectangle(0, startLine, 0, lineCount);
		}

		/// <summary>
		/// _hiddenRanges mirrors the last value set; _hiddenRegions holds the VS regions made from
		/// it so the next set can invalidate them.
		/// </summary>
		private List<BlockScope> _hiddenRanges = new List<BlockScope>();
		private readonly List<IVsHiddenRegion> _hiddenRegions = new List<IVsHiddenRegion>();

		/// <summary>
		/// Each range is a collapsed region of the buffer's hidden text session, shown as one line
		/// as in the app's pane; setting removes the regions added before.
		/// </summary>
		public IList<BlockScope> HiddenRanges
		{
			get { return _hiddenRanges; }
			// Old regions are invalidated as a non-undoable change before the new list is copied.
			// An empty list stops there, so clearing needs no hidden text session; otherwise the
			// buffer's existing session is reused or a new one is created.
			set
			{
				foreach (IVsHiddenRegion region in _hiddenRegions)
					region.Invalidate((uint)CHANGE_HIDDEN_REGION_FLAGS.chrNonUndoable);
				_hiddenRegions.Clear();
				_hiddenRanges = new List<BlockScope>(value);
				if (_hiddenRanges.Count == 0)
					return;
				IVsHiddenTextManager manager = _serviceProvider.GetService(typeof(SVsTextManager)) as IVsHiddenTextManager;
				IVsHiddenTextSession session;
				if (manager.GetHiddenTextSession(_vsTextLines, out session) != VSConstants.S_OK || session == null)
					ErrorHandler.ThrowOnFailure(manager.CreateHiddenTextSession(0, _vsTextLines, null, out session));
				NewHiddenRegion[] regions = new NewHiddenRegion[_hiddenRanges.Count];
				for (int i = 0; i < regions.Length; i++)
				{
					regions[i].iType = (int)HIDDEN_REGION_TYPE.hrtCollapsible;
					regions[i].dwBehavior = (uint)HIDDEN_REGION_BEHAVIOR.hrbEditorControlled;
					regions[i].tsHiddenText.iStartLine = _hiddenRanges[i].StartLine;
					regions[i].tsHiddenText.iEndLine = _hiddenRanges[i].EndLine - 1;
					regions[i].tsHiddenText.iEndIndex = GetLineLength(_hiddenRanges[i].EndLine - 1);
					regions[i].pszBanner = "... " + _hiddenRanges[i].LineCount + " ...";
				}
				// The regions VS created are read back one at a time from the returned enumerator
				// and kept for the next invalidation.
				IVsEnumHiddenRegions[] added = new IVsEnumHiddenRegions[1];
				ErrorHandler.ThrowOnFailure(session.AddHiddenRegions((uint)CHANGE_HIDDEN_REGION_FLAGS.chrNonUndoable, regions.Length, regions, added));
				IVsHiddenRegion[] next = new IVsHiddenRegion[1];
				uint fetched;
				while (added[0].Next(1, next, out fetched) == VSConstants.S_OK && fetched == 1)
					_hiddenRegions.Add(next[0]);
			}
		}
		
		#endregion ITextEditor interface implementation

		#region IEditorAdapter interface implementation

		private EventHandler _onActivateHandler;
		public event EventHandler Activated
		{
			add 
			{
				_onActivateHandler = (EventHandler)Delegate.Combine(_onActivateHandler, value);
			}
			remove
			{
				_onActivateHandler = (EventHandler)Delegate.Remove(_onActivateHandler, value);
			}
		}

		/// <summary>
		/// An immediate redraw paints now through RedrawWindow; otherwise the window is only
		/// invalidated, without erasing, and painted later through the overlay path.
		/// </summary>
		public virtual void Redraw(bool immediately)
		{
			if (immediately)
				UnsafeNativeMethods.RedrawWindow(_hWndText, IntPtr.Zero, IntPtr.Zero, RDW_INTERNALPAINT | RDW_UPDATENOW);
			else
				UnsafeNativeMethods.InvalidateRect(_hWndText, IntPtr.Zero, false);
		}

		/// <summary>
		/// Shows the document frame.
		/// </summary>
		public void Activate()
		{
			_vsFrame.Show();
		}

		public void InitializeText(string text)
		{
			throw new NotSupportedException();
		}

		public bool LoadFromFile(string fileName)
		{
			throw new NotSupportedException();
		}
		
		#endregion IEditorAdapter interface implementation

		#region IDispose implementation
		public void Dispose()
		{
			Dispose(true);
		}
		#endregion IDispose implementation

		#region IPropertyProvider implementation
		/// <summary>
		/// Property names come from the resource table and are compared by exact string equality.
		/// </summary>
		public bool IsPropertySupported(string propertyName)
		{
			return propertyName == ResourceStrings.ResolveString(-971273791)
				|| propertyName == ResourceStrings.ResolveString(-971273731)
				|| propertyName == ResourceStrings.ResolveString(-971273835)
				|| propertyName == ResourceStrings.ResolveString(-971273847)
				|| propertyName == ResourceStrings.ResolveString(-971273820)
				|| propertyName == ResourceStrings.ResolveString(-971270573)
				|| propertyName == ResourceStrings.ResolveString(-971270588)
				|| propertyName == ResourceStrings.ResolveString(-971270539)
				|| propertyName == ResourceStrings.ResolveString(-971270534)
				|| propertyName == ResourceStrings.ResolveString(-971270552)
				|| propertyName == ResourceStrings.ResolveString(-971270649)
				|| propertyName == ResourceStrings.ResolveString(-971270593)
				|| propertyName == ResourceStrings.ResolveString(-971270434);
		}

		/// <summary>
		/// Returns fixed values for some names and live values for others: scroll bar flags, word
		/// wrap, corner panel, client size, visible scroll bars and the two virtual flags. A name
		/// that matches none throws ArgumentException naming it.
		/// </summary>
		public object GetProperty(string propertyName)
		{
			if (propertyName == ResourceStrings.ResolveString(-971273791))
				return true;
			if (propertyName == ResourceStrings.ResolveString(-971273731))
				return false;
			if (propertyName == ResourceStrings.ResolveString(-971273835))
				return false;
			if (propertyName == ResourceStrings.ResolveString(-971273847))
				return true;
			if (propertyName == ResourceStrings.ResolveString(-971273820))
				return _scrollBars;
			if (propertyName == ResourceStrings.ResolveString(-971270573))
				return WordWrap;
			if (propertyName == ResourceStrings.ResolveString(-971270588))
				return true;
			// A new font is created on each call.
			if (propertyName == ResourceStrings.ResolveString(-971270539))
				return FontHelper.CreateFont(ResourceStrings.ResolveString(-971270498), 10f);
			if (propertyName == ResourceStrings.ResolveString(-971270534))
				return CornerPanel;
			if (propertyName == ResourceStrings.ResolveString(-971270552))
				return ClientSize;
			if (propertyName == ResourceStrings.ResolveString(-971270649))
				return VisibleScrollBars;
			if (propertyName == ResourceStrings.ResolveString(-971270593))
				return IsVerticalScrollBarInChars;
			if (propertyName == ResourceStrings.ResolveString(-971270434))
				return IsCaretChangedAfterModifications;
			if (propertyName == ResourceStrings.ResolveString(-971270425))
				return false;
			throw new ArgumentException(String.Format(ResourceStrings.ResolveString(-971270516), propertyName));
		}

		/// <summary>
		/// Several names are accepted and ignored. The scroll bar flags are stored and laid out at
		/// once, and word wrap is toggled through its command. Any other name throws
		/// ArgumentException; values are unboxed directly, so a value of another type throws.
		/// </summary>
		public void SetProperty(string propertyName, object value)
		{
			if (propertyName == ResourceStrings.ResolveString(-971273791)
				|| propertyName == ResourceStrings.ResolveString(-971273731)
				|| propertyName == ResourceStrings.ResolveString(-971273835)
				|| propertyName == ResourceStrings.ResolveString(-971273847)
				|| propertyName == ResourceStrings.ResolveString(-971270588)
				|| propertyName == ResourceStrings.ResolveString(-971270317)
				|| propertyName == ResourceStrings.ResolveString(-971270325))
				return;
			if (propertyName == FileEditorProperty.IsAbleToChangeSection)
				return;
			if (propertyName == ResourceStrings.ResolveString(-971273820))
			{
				_scrollBars = (Devart.Shell.ScrollBars)value;
				UpdateScrollBarsAppearance();
				return;
			}
			if (propertyName == ResourceStrings.ResolveString(-971270573))
			{
				WordWrap = (bool)value;
				return;
			}
			throw new ArgumentException(String.Format(ResourceStrings.ResolveString(-971270516), propertyName));
		}
		#endregion IPropertyProvider implementation

		#region ICollapsableEditor implementation

		private EventHandler _beforeCollapseChangedHandler;
		public event EventHandler BeforeCollapseChanged
		{
			add
			{
				_beforeCollapseChangedHandler = (EventHandler)Delegate.Combine(_beforeCollapseChangedHandler, value);
			}
			remove
			{
				_beforeCollapseChangedHandler = (EventHandler)Delegate.Remove(_beforeCollapseChangedHandler, value);
			}
		}

		private EventHandler _afterCollapseChangedHandler;
		public event EventHandler AfterCollapseChanged
		{
			add
			{
				_afterCollapseChangedHandler = (EventHandler)Delegate.Combine(_afterCollapseChangedHandler, value);
			}
			remove
			{
				_afterCollapseChangedHandler = (EventHandler)Delegate.Remove(_afterCollapseChangedHandler, value);
			}
		}

		private EventHandler _regionScanCompletedHandler;
		public event EventHandler RegionScanCompleted
		{
			add
			{
				_regionScanCompletedHandler = (EventHandler)Delegate.Combine(_regionScanCompletedHandler, value);
			}
			remove
			{
				_regionScanCompletedHandler = (EventHandler)Delegate.Remove(_regionScanCompletedHandler, value);
			}
		}

		/// <summary>
		/// True when no scanner exists, as after dispose.
		/// </summary>
		public bool IsRegionScanCompleted
		{
			get { return RegionScanner == null || RegionScanner.IsScanCompleted; }
		}

		/// <summary>
		/// Null when there is no scanner; ExecuteStandardCommand treats null and empty alike.
		/// </summary>
		public IList<ICollapsableRegion> GetCollapsableRegions()
		{
			if (RegionScanner != null)
				return RegionScanner.GetCollapsableRegions();
			return null;
		}

		#endregion ICollapsableEditor implementation


		#region IVsTextLinesEvents Members

		/// <summary>
		/// Attribute changes need no action.
		/// </summary>
		public void OnChangeLineAttributes(int iFirstLine, int iLastLine)
		{
		}

		/// <summary>
		/// Each change raises TextChanged, which also drops the cached text. When the line count
		/// changed, tracked spans are shifted by the line delta, moving the start and end lines one
		/// down when exactly one of "start column non-zero" and "end column changed" holds.
		/// </summary>
		public void OnChangeLineText(TextLineChange[] pTextLineChange, int fLast)
		{
			ISpanTracker spanTracker = GetSpanTracker();
			
			try
			{
				for (int i = 0; i < pTextLineChange.Length; i++)
				{
					TextLineChange change = pTextLineChange[i];
					_OnTextChanged(new TextChangedEventArgs(change.iStartLine, change.iStartIndex, change.iOldEndLine, change.iOldEndIndex, change.iNewEndLine, change.iNewEndIndex));
					int deltaLine = change.iNewEndLine - change.iOldEndLine;
					if (deltaLine != 0 && spanTracker != null)
					{
						int startLine = change.iStartLine;
						int endLine = change.iOldEndLine;
						int indexChange = change.iNewEndIndex - change.iOldEndIndex;
						if ((change.iStartIndex != 0) != (indexChange != 0))
						{
							startLine++;
							endLine++;
						}
						spanTracker.UpdateSpans(startLine, endLine, deltaLine);
					}
				}
			}
			catch (Exception ex)
			{
				VsOperationFailedProvider.HandleException(ex);
			}
		}

		#endregion IVsTextLinesEvents Members

		#region IVsTextViewEvents Members

		/// <summary>
		/// Forwards the view's caret line change as CaretPositionChanged; derived adapters may
		/// override it.
		/// </summary>
		public virtual void OnChangeCaretLine(IVsTextView pView, int iNewLine, int iOldLine)
		{
			OnCaretPositionChanged();
		}

		/// <summary>
		/// Vertical is reported as iBar == 1, the SB_VERT value; the other scroll values are not
		/// passed on.
		/// </summary>
		public void OnChangeScrollInfo(IVsTextView pView, int iBar, int iMinUnit, int iMaxUnits, int iVisibleUnits, int iFirstVisibleUnit)
		{
			try
			{
				if (_scrollChangedHandler != null)
				{
					_scrollChangedHandler(this, (iBar == 1));
				}
			}
			catch (Exception ex)
			{
				VsOperationFailedProvider.HandleException(ex);
			}
		}

		public void OnKillFocus(IVsTextView pView)
		{
		}

		public void OnSetBuffer(IVsTextView pView, IVsTextLines pBuffer)
		{
		}

		/// <summary>
		/// Focus entering the view raises Activated.
		/// </summary>
		public void OnSetFocus(IVsTextView pView)
		{
			try
			{
				if (_onActivateHandler != null)
				{
					_onActivateHandler(this, EventArgs.Empty);
				}
			}
			catch (Exception ex)
			{
				VsOperationFailedProvider.HandleException(ex);
			}
		}

		#endregion IVsTextViewEvents Members
		#region IVsWindowFrameNotify + IVsWindowFrameNotify3 Members

		/// <summary>
		/// When the adapter is live and initialized, it asks the frame from the service provider to
		/// close with the same save options. If the adapter is still not disposed afterwards, VS's
		/// close is aborted; only an adapter disposed by then, or already disposed on entry, lets
		/// the close go on with S_OK. Errors also abort.
		/// </summary>
		public int OnClose(ref uint pgrfSaveOptions)
		{
			try
			{
				if (!_disposed)
				{
					if (_isInitialized)
					{
						IVsWindowFrame frame = _serviceProvider.GetService(typeof(IVsWindowFrame)) as IVsWindowFrame;
						if (frame != null)
							frame.CloseFrame(pgrfSaveOptions);
					}

					if (!_disposed)
					{
						return VSConstants.E_ABORT;
					}
				}
			}
			catch (Exception ex)
			{
				VsOperationFailedProvider.HandleException(ex);
				return VSConstants.E_ABORT;
			}

			return VSConstants.S_OK;
		}

		/// <summary>
		/// Frame moves, sizes, docking and visibility need no action.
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
		
		#endregion IVsWindowFrameNotify + IVsWindowFrameNotify3 Members

		/// <summary>
		/// Disposed subscriptions are ignored; Closed is raised on dispose instead.
		/// </summary>
		event EventHandler IComponent.Disposed
		{
			add { }
			remove { }
		}

		/// <summary>
		/// Site, handle, clipboard, shortcut, command and help members throw NotSupportedException
		/// on every call.
		/// </summary>
		public ISite Site
		{
			get
			{
				throw new NotSupportedException();
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		public IntPtr Handle
		{
			get { throw new NotSupportedException(); }
		}

		public bool CanCopy
		{
			get { throw new NotSupportedException(); }
		}

		public bool CanCut
		{
			get { throw new NotSupportedException(); }
		}

		public bool CanPaste
		{
			get { throw new NotSupportedException(); }
		}

		public void Copy()
		{
			throw new NotSupportedException();
		}

		public void Cut()
		{
			throw new NotSupportedException();
		}

		public void Paste()
		{
			throw new NotSupportedException();
		}

		public string ShortcutContext
		{
			get { throw new NotSupportedException(); }
		}

		public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
		{
			throw new NotSupportedException();
		}

		public CommandStatus UpdateCommand(ICommand command, object instance)
		{
			throw new NotSupportedException();
		}

		public CommandStatus InvokeCommand(ICommand command, object instance)
		{
			throw new NotSupportedException();
		}

		public IHelpContext HelpContext
		{
			get { throw new NotSupportedException(); }
		}

		private EventHandler _saveEventHandler;
		public event EventHandler Saved
		{
			add
			{
				_saveEventHandler = (EventHandler)Delegate.Combine(_saveEventHandler, value);
			}
			remove
			{
				_saveEventHandler = (EventHandler)Delegate.Remove(_saveEventHandler, value);
			}
		}

		/// <summary>
		/// Without a persist hierarchy item only a plain save of the buffer is possible: Save-As
		/// returns false and this path does not raise Saved. With one, the item is saved by id and
		/// IUnknown pointer; success needs S_OK and a zero cancel result, and only then is Saved
		/// raised.
		/// </summary>
		public bool Save(bool saveAs)
		{
			int saveResult;
			IVsPersistHierarchyItem iPHI = VsDocumentUtils.GetDocumentHierarchyItem(_vsFrame, false);
			if (iPHI == null)
			{
				if (!saveAs && DocData is IVsPersistDocData)
				{
					string fileName;
					(DocData as IVsPersistDocData).SaveDocData(saveAs ? VSSAVEFLAGS.VSSAVE_SaveAs : VSSAVEFLAGS.VSSAVE_Save, out fileName, out saveResult);
					return saveResult == VSConstants.S_OK;
				}
				
				return false;
			}

			int itemId = VsDocumentUtils.GetDocumentItemID(_vsFrame, true);
			// GetIUnknownForObject adds a reference, which is released right after the save call.
			IntPtr docPointer = Marshal.GetIUnknownForObject(DocData);

			bool result = iPHI.SaveItem(saveAs ? VSSAVEFLAGS.VSSAVE_SaveAs : VSSAVEFLAGS.VSSAVE_Save, String.Empty, (uint)itemId, docPointer, out saveResult) == VSConstants.S_OK && saveResult == 0;
			Marshal.Release(docPointer);
			if (result && _saveEventHandler != null)
			{
				_saveEventHandler(this, EventArgs.Empty);
			}
			return result;
		}

		private EventHandler _closeEventHandler;
		public event EventHandler Closed
		{
			add
			{
				_closeEventHandler = (EventHandler)Delegate.Combine(_closeEventHandler, value);
			}
			remove
			{
				_closeEventHandler = (EventHandler)Delegate.Remove(_closeEventHandler, value);
			}
		}

		private WarningCollection _warnings = new WarningCollection();
		/// <summary>
		/// The same collection instance is returned on every call.
		/// </summary>
		public WarningCollection GetWarnings()
		{
			return _warnings;
		}

		/// <summary>
		/// No encoding is reported; only the line ending is detected, from a short span at the
		/// start of the buffer that GetSpanText clamps for short buffers.
		/// </summary>
		public virtual void GetEncodingInfo(out Encoding encoding, out string eol)
		{
			encoding = null;
			string str = GetSpanText(new Devart.Shell.TextSpan(0, 0, 0, 1));
			eol = EncodingHelper.GetNewLine(str, true);
		}

		#region ShortcutCommandFilter class
		/// <summary>
		/// A command filter at the head of the text view's chain. It swallows some caret moves,
		/// handles Tab and BackTab, runs Alt shortcuts, and passes the rest to VsCommandService and
		/// then to the next target.
		/// </summary>
		private sealed class ShortcutCommandFilter : IOleCommandTarget, IVsRunningDocTableEvents, IVsRunningDocTableEvents2, IVsRunningDocTableEvents3, IDisposable
		{
			/// <summary>
			/// Standard command ids for Save-As and Save, whose status the filter can override.
			/// </summary>
			private const uint SaveItemAsCmdId = 226;
			private const uint SaveItemCmdId = 331;

			private readonly VsEditorAdapter _editor;

			private readonly IVsRunningDocumentTable _rdt;
			private readonly Dictionary<VsCommandKey, Type> _keyActions;

			/// <summary>
			/// Target returned when the filter joined the view's chain; every command not handled
			/// here goes to it, and it is refreshed each time the filter re-subscribes.
			/// </summary>
			private IOleCommandTarget _commandNextTarget;

			private uint _subscriptionCookie;

			/// <summary>
			/// Joins the view's command chain before subscribing to running document table events,
			/// so the editor's view must already be set.
			/// </summary>
			public ShortcutCommandFilter(VsEditorAdapter editor)
			{
				_editor = editor;

				SubscribeOnCommands();

				_rdt = editor._serviceProvider.GetService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;
				_rdt.AdviseRunningDocTableEvents(this, out _subscriptionCookie);

				_keyActions = CreateKeyActions();
			}

			/// <summary>
			/// Maps a VS command group and id to the app action that runs for it while Alt is held.
			/// </summary>
			private Dictionary<VsCommandKey, Type> CreateKeyActions()
			{
				return new Dictionary<VsCommandKey, Type>()
				{
					{new VsCommandKey(VSConstants.VSStd2K, 1800),
						typeof(MergeReplaceToLeftAction)},
					{new VsCommandKey(VSConstants.VSStd2K, 107),
						typeof(MergeReplaceToRightAction)},
					{new VsCommandKey(CommandGuids.EditorFactoryGuid, 258),
						typeof(NavigateToPreviousAction)},
					{new VsCommandKey(CommandGuids.EditorFactoryGuid, 259),
						typeof(NavigateToNextAction)},
				};
			}

			private void SubscribeOnCommands()
			{
				_editor.TextView.AddCommandFilter(this,
					out _commandNextTarget);
			}

			private void UnsubscribeFromCommands()
			{
				_editor.TextView.RemoveCommandFilter(this);
			}

			/// <summary>
			/// The mapping applies only while Alt is the only modifier pressed; with Alt plus
			/// Shift, or without Alt, the command is not overridden.
			/// </summary>
			private Type GetCommand(Guid guid, uint commandId)
			{
				Type command;
				if (Control.ModifierKeys == Keys.Alt &&
				    _keyActions.TryGetValue(new VsCommandKey(guid, (int) commandId), out command))
					return command;
				return null;
			}

			/// <summary>
			/// Three command ids of the editor factory group are swallowed by Exec and reported
			/// invisible by QueryStatus.
			/// </summary>
			private bool IsCustomCaretMove(ref Guid guid, uint commandId)
			{
				if (guid != CommandGuids.EditorFactoryGuid)
					return false;

				switch (commandId)
				{
					case 4:
					case 6:
					case 7:
						return true;
				}

				return false;
			}
			

			/// <summary>
			/// Order: swallowed caret moves, then Tab and shortcuts, then VsCommandService, then
			/// the next target whenever the command service returns non-zero.
			/// </summary>
			public int Exec(ref Guid guid, uint commandId, uint options,
				IntPtr pvaIn, IntPtr pvaOut)
			{
				// Stays not-supported if an exception occurs before the command service answers.
				int result = OLECMDERR_E_NOTSUPPORTED;
				try
				{
					if (IsCustomCaretMove(ref guid, commandId))
						return VSConstants.S_OK;

					if (CanCommandBeProcessed(guid, commandId))
						return VSConstants.S_OK;

					// Both services come from the editor's service provider; a missing
					// VsCommandService throws and ends up in the catch below.
					result = (_editor.ServiceProvider.GetService(typeof(VsCommandService)) as VsCommandService).Exec(
						_editor.ServiceProvider.GetService(typeof(IActionService)) as IActionService, ref guid, commandId, options, pvaIn, pvaOut);
					if (result != 0)
						result = _commandNextTarget.Exec(ref guid, commandId, options, pvaIn, pvaOut);
				}
				catch (Exception ex)
				{
					// An InvalidOperationException from command 102 of the 2K set is dropped
					// silently; others are reported wrapped with the group and id. Either way the
					// result set before the throw is returned.
					if (!(ex is System.InvalidOperationException && commandId == 102 && guid == VsMenus.guidStandardCommandSet2K))
					{
						VsOperationFailedProvider.HandleException(ResourceStrings.ResolveString(-971274146),
							new InvalidOperationException(String.Format(ResourceStrings.ResolveString(-971274125), guid, commandId), ex));
					}
				}
				return result;
			}

			/// <summary>
			/// Only the first command is checked against the swallowed caret moves and the Alt
			/// mappings, which are answered without the command service. Otherwise the command
			/// service answers, and anything it does not handle goes to the next target.
			/// </summary>
			public int QueryStatus(ref Guid guid, uint neededCmds, OLECMD[] commands, IntPtr pCmdText)
			{
				if (commands == null || commands.Length == 0)
					return OLECMDERR_E_NOTSUPPORTED;
				if (IsCustomCaretMove(ref guid, commands[0].cmdID))
				{
					commands[0].cmdf = (uint)OLECMDF.OLECMDF_INVISIBLE;
					return VSConstants.S_OK;
				}
				if (GetCommand(guid, commands[0].cmdID) != null)
				{
					commands[0].cmdf = (uint)(OLECMDF.OLECMDF_ENABLED | OLECMDF.OLECMDF_SUPPORTED);
					return VSConstants.S_OK;
				}

				int result = OLECMDERR_E_NOTSUPPORTED;
				try
				{
					result = (_editor.ServiceProvider.GetService(typeof(VsCommandService)) as VsCommandService).QueryStatus(
						_editor.ServiceProvider.GetService(typeof(IActionService)) as IActionService, ref guid, neededCmds, commands, pCmdText);
					// When the command service did not handle a single Save or Save-As query, the next
					// target's answer is overridden. Save is always enabled. Save-As is enabled
					// only with a persist hierarchy item, which Save(true) requires.
					if (result != 0 && guid == VsMenus.guidStandardCommandSet97 && neededCmds == 1)
					{
						uint commandId = commands[0].cmdID;
						if (commandId == SaveItemAsCmdId || commandId == SaveItemCmdId)
						{
							if (_commandNextTarget.QueryStatus(ref guid, neededCmds, commands, pCmdText) == VSConstants.S_OK)
							{
								bool modifyState = true;
								if (commands[0].cmdID == SaveItemAsCmdId)
								{
									modifyState = VsDocumentUtils.GetDocumentHierarchyItem(_editor.DocFrame, false) != null;
								}

								commands[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED;
								if (modifyState)
								{
									commands[0].cmdf |= (uint)OLECMDF.OLECMDF_ENABLED;
								}

								// The menu text is built from a resource format string and the
								// frame's document caption.
								VsDocumentUtils.SetVsCommandText(String.Format(commands[0].cmdID == SaveItemCmdId ? ResourceStrings.ResolveString(-971274196) : ResourceStrings.ResolveString(-971274191), VsDocumentUtils.GetDocumentCaption(_editor.DocFrame)), ref pCmdText);

								return VSConstants.S_OK;
							}
						}
					}
				}
				catch (Exception ex)
				{
					uint commandId = (uint) ((commands != null && commands.Length > 0) ? commands[0].cmdID : 0);
					VsOperationFailedProvider.HandleException(ResourceStrings.ResolveString(-971274019),
						new InvalidOperationException(String.Format(ResourceStrings.ResolveString(-971273989), guid, commandId), ex));
				}
				if (result != 0)
					return _commandNextTarget.QueryStatus(ref guid, neededCmds, commands, pCmdText);
				
				return result;
			}

			/// <summary>
			/// Runs the mapped action only when one of the VS command's key bindings equals,
			/// ignoring case, one of the action's own shortcuts. Returns false with no mapping,
			/// when either list is null, or when no binding matches.
			/// </summary>
			internal bool TryRunShortcutAction(Guid guidCmdGroup, uint nCmdId)
			{
				Type command = GetCommand(guidCmdGroup, nCmdId);
				if (command == null)
					return false;

				VsShortcutProvider shortcutsProvider = _editor._serviceProvider.GetService(typeof(IShortcutProvider)) as VsShortcutProvider;

				List<string> cmdIDShortcuts = shortcutsProvider.GetShortcut((int)nCmdId, guidCmdGroup);
				List<string> actionShortcuts = shortcutsProvider.GetShortcuts(command);

				if (cmdIDShortcuts != null && actionShortcuts != null &&
					cmdIDShortcuts.Exists(delegate(string cmdIDShortcut)
					{
						foreach (string actionShortcut in actionShortcuts)
							if (string.Equals(actionShortcut, cmdIDShortcut, StringComparison.InvariantCultureIgnoreCase))
								return true;
						return false;
					}
					))
				{
					IActionService actionService = _editor._serviceProvider.GetService(typeof(IActionService)) as IActionService;
					actionService.ExecuteAction(command);
					return true;
				}

				return false;
			}

			/// <summary>
			/// Tab and BackTab are handled only with the CycleInputFocusByTab option on; otherwise
			/// they return false and the shortcut table is not consulted. With it on, an empty
			/// selection runs ActivateNextAction or ActivatePreviousAction, and Tab over a
			/// selection runs CommentSelectedLines. Other commands try the Alt shortcut table.
			/// </summary>
			private bool CanCommandBeProcessed(Guid guidCmdGroup, uint nCmdId)
			{
				if (guidCmdGroup == VsMenus.guidStandardCommandSet2K)
				{
					bool tab = nCmdId == (uint)VSConstants.VSStd2KCmdID.TAB;
					bool backTab = nCmdId == (uint)VSConstants.VSStd2KCmdID.BACKTAB;
					if ((tab || backTab) && !GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>().CycleInputFocusByTab)
						return false;

					// The selection comes from the DTE active document's window and stays null
					// when there is none.
					EnvDTE.TextSelection sel = null;
					if (VsDocumentUtils.ActiveDocument != null)
						sel = VsDocumentUtils.ActiveDocument.ActiveWindow.Document.Selection as EnvDTE.TextSelection;

					if (tab)
					{
						if (sel == null)
							return false;

						if (sel.IsEmpty)
						{
							IActionService actionService = _editor._serviceProvider.GetService(typeof (IActionService)) as IActionService;
							actionService.ExecuteAction(typeof (ActivateNextAction));
							return true;
						}
						return CommentSelectedLines(sel, guidCmdGroup, nCmdId);
					}
					else if (backTab)
					{
						if (sel == null)
							return false;

						if (sel.IsEmpty)
						{
							IActionService actionService = _editor._serviceProvider.GetService(typeof (IActionService)) as IActionService;
							actionService.ExecuteAction(typeof (ActivatePreviousAction));
							return true;
						}
						return false;
					}
				}

				return TryRunShortcutAction(guidCmdGroup, nCmdId);
			}

			private bool CommentSelectedLines(EnvDTE.TextSelection sel, Guid guidCmdGroup, uint nCmdId)
			{
				if (sel.TextRanges != null && sel.TextRanges.Count == 1)
					foreach (object textRange in sel.TextRanges)
					{
						System.Drawing.Rectangle selectionRectangle = _editor.Selection;
						bool reversed = MiscUtils.IsReversedRectangle(selectionRectangle);
						if (reversed)
						{
							selectionRectangle = MiscUtils.ReverseRectangle(selectionRectangle);
						}
						int oldLineLength = _editor.GetLineLength(selectionRectangle.Y);
						_editor.Selection = new System.Drawing.Rectangle(selectionRectangle.X, selectionRectangle.Y, 0, 0);
						try
						{
							_commandNextTarget.Exec(ref guidCmdGroup, nCmdId, 0, IntPtr.Zero, IntPtr.Zero);
						}
						catch
						{
							return false;
						}
						int newLineLength = _editor.GetLineLength(selectionRectangle.Y);
						selectionRectangle = new System.Drawing.Rectangle(selectionRectangle.X + newLineLength - oldLineLength, selectionRectangle.Y, selectionRectangle.Width,
							selectionRectangle.Height);
						if (reversed)
						{
							selectionRectangle = MiscUtils.ReverseRectangle(selectionRectangle);
						}
						_editor.Selection = selectionRectangle;
						return true;
					}
				return false;
			}


			/// <summary>
			/// Undoes both subscriptions made in the constructor.
			/// </summary>
			public void Dispose()
			{
				_rdt.UnadviseRunningDocTableEvents(_subscriptionCookie);
				_editor.TextView.RemoveCommandFilter(this);
			}

			/// <summary>
			/// The other running document table events need no action.
			/// </summary>
			public int OnAfterAttributeChange(uint docCookie, uint grfAttribs)
			{
				return VSConstants.S_OK;
			}

			public int OnAfterAttributeChangeEx(uint docCookie, uint grfAttribs, IVsHierarchy pHierOld, uint itemidOld, string pszMkDocumentOld, IVsHierarchy pHierNew, uint itemidNew, string pszMkDocumentNew)
			{
				return VSConstants.S_OK;
			}

			public int OnAfterDocumentWindowHide(uint docCookie, IVsWindowFrame windowFrame)
			{
				return VSConstants.S_OK;
			}

			public int OnAfterFirstDocumentLock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining)
			{
				return VSConstants.S_OK;
			}

			public int OnAfterSave(uint docCookie)
			{
				return VSConstants.S_OK;
			}

			/// <summary>
			/// On a document's first show the filter removes and re-adds itself, which refreshes
			/// the next target and puts it ahead of filters added since. The cookie is not checked,
			/// so the first show of any document does this.
			/// </summary>
			public int OnBeforeDocumentWindowShow(uint docCookie, int fFirstShow, IVsWindowFrame windowFrame)
			{
				if (fFirstShow != 0)
				{
					UnsubscribeFromCommands();
					SubscribeOnCommands();
				}
				return VSConstants.S_OK;
			}

			public int OnBeforeLastDocumentUnlock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining)
			{
				return VSConstants.S_OK;
			}

			public int OnBeforeSave(uint docCookie)
			{
				return VSConstants.S_OK;
			}
		}
		#endregion
	}
}
