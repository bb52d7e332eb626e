/*
 * Hosts a file comparison control inside a Visual Studio document window and connects the shell to
 * it. SetSite puts the window frame and the pane's own services into the pane's service container.
 * The first OnShow with the shown state builds a FileCompareControl from the compare arguments
 * stored under the frame's document moniker, then hooks its events back to the shell. After that,
 * shell calls for commands, dirty and save queries, find and replace, and structure navigation go
 * to the control, to its active unit's editor, or to that editor's document frame. Keyboard and
 * mouse input times are tracked so WndProc can pass focus on, and ClosePane unhooks everything and
 * deletes the moniker file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Devart.Common;
using Devart.Common.IoC;
using Devart.CodeCompare;
using Devart.CodeCompare.Vs;
using Devart.FileCompare;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Devart.Shell.Utils;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Utilities;
using IServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
using Path = System.IO.Path;

namespace Devart.CodeCompare.Vs
{
	internal class VsFileCompareWindowPane : VsCompareWindowPane, IOleCommandTarget,
		IVsWindowFrameNotify3, IStructureNavigateProvider, IVsFindTarget, IFileCompareDocument
	{
		/// <summary>
		/// Format string for the window caption; {0} receives DocumentName in
		/// CompareControlDocumentNameChanged.
		/// </summary>
		public const string DefaultDocumentNamePrefix = "Code Compare - {0}";

		/// <summary>
		/// Passed unchanged to IVsWindowFrame.CloseFrame by CloseSilently.
		/// </summary>
		private const uint CloseSilentlyOptions = 0x10100;

		/// <summary>
		/// Passed to CloseFrame when Exec handles command 223.
		/// </summary>
		private const uint CloseCommandOptions = 0x10400;

		/// <summary>
		/// Values of OnShow's fShow argument that its two switch statements tell apart; any other
		/// value falls to their default branches.
		/// </summary>
		private const int FrameShowWinHidden = 0;
		private const int FrameShowWinShown = 1;
		private const int FrameShowTabActivated = 2;
		private const int FrameShowTabDeactivated = 3;
		private const int FrameShowWinRestored = 4;
		private const int FrameShowWinMinimized = 5;
		private const int FrameShowWinClosed = 7;
		private const int FrameShowAutoHideSlideBegin = 9;
		private const int FrameShowWinActivated = 12;

		/// <summary>
		/// Package-level command service taken in the constructor; it is only passed into the
		/// VsFileCompareCommandService registered in SetSite.
		/// </summary>
		private readonly VsCommandService _parentCommonCommandService;

		/// <summary>
		/// Null until the first shown OnShow builds the control, and null again after ClosePane, so
		/// most members check it before use.
		/// </summary>
		private FileCompareControl _compareControl;

		/// <summary>
		/// Set at the very start of InstantiateCompareControl, so the control is built at most once
		/// even if building throws.
		/// </summary>
		private bool _isInstantiated;

		/// <summary>
		/// Environment.TickCount at the last WM_SETFOCUS handled in WndProc.
		/// </summary>
		private int _lastFocusTickCount;

		/// <summary>
		/// Environment.TickCount of the last keyboard or mouse input reported by the text message
		/// filters; WndProc compares it with _lastFocusTickCount.
		/// </summary>
		private int _lastUserActivityTickCount;

		#region Constructors

		public VsFileCompareWindowPane(IocServiceProvider packageProvider)
			: base(packageProvider)
		{
			// Both filters share one handler; ClosePane detaches it with new delegate instances,
			// which works because delegates compare equal by target and method.
			CompareUnit.TextMessageFilter.Keyboard.InputChanged += new ParamEventHandler<IntPtr>(InputChanged);
			CompareUnit.TextMessageFilter.Mouse.InputChanged += new ParamEventHandler<IntPtr>(InputChanged);
			// Null when the package provider has no VsCommandService.
			_parentCommonCommandService = packageProvider.GetService(typeof(VsCommandService)) as VsCommandService;
		}

		#endregion

		#region IFileCompareDocument Members

		/// <summary>
		/// Returns the File of each FileCompareUnit in container order and skips other unit types;
		/// before the control exists the array is empty.
		/// </summary>
		public string[] FilesPaths
		{
			get
			{
				var result = new List<string>();
				if (_compareControl != null)
				{
					foreach (var unit in _compareControl.UnitsContainer)
					{
						if (unit is FileCompareUnit)
							result.Add(((FileCompareUnit)unit).ComparedFile.File);
					}
				}
				return result.ToArray();
			}
		}

		#endregion

		/// <summary>
		/// Empty until the control is built.
		/// </summary>
		public override string DocumentName
		{
			get
			{
				if (_compareControl != null)
					return _compareControl.DocumentName;
				return string.Empty;
			}
		}

		#region Local options

		/// <summary>
		/// Null both before the control exists and when its Options is not a FileCompareOptions.
		/// </summary>
		internal FileCompareOptions LocalOptions
		{
			get
			{
				if (_compareControl != null)
					return _compareControl.Options as FileCompareOptions;
				return null;
			}
		}

		/// <summary>
		/// Raised with this pane as sender whenever the control raises its own LocalOptionsChanged.
		/// </summary>
		internal event EventHandler LocalOptionsChanged;

		#endregion

		/// <summary>
		/// False while no control exists.
		/// </summary>
		internal bool ShowMergeCommands
		{
			get { return _compareControl != null && _compareControl.ShowMergeCommands; }
		}

		/// <summary>
		/// Falls back to the base pane's status while no control exists.
		/// </summary>
		protected override string Status
		{
			get
			{
				if (_compareControl != null)
					return _compareControl.Status;

				return base.Status;
			}
		}

		protected override bool InProgress
		{
			get
			{
				if (_compareControl != null)
					return _compareControl.InProgress;

				return base.InProgress;
			}
		}

		/// <summary>
		/// Needs a built control; before the first shown OnShow and after ClosePane the field is
		/// null.
		/// </summary>
		public void Activate()
		{
			_compareControl.Activate();
		}

		/// <summary>
		/// False when no frame was registered or when CloseFrame returns anything but S_OK.
		/// </summary>
		public bool CloseSilently()
		{
			var windowFrame = ServiceProvider.Resolve<IVsWindowFrame>();
			if (windowFrame != null && windowFrame.CloseFrame(CloseSilentlyOptions) == VSConstants.S_OK)
				return true;
			return false;
		}

		/// <summary>
		/// CompareControlStatusChanged uses these frames to tell whether the shell's active frame
		/// belongs to this comparison.
		/// </summary>
		internal List<IVsWindowFrame> GetChildFrames()
		{
			var result = new List<IVsWindowFrame>();
			if (_compareControl != null && !_compareControl.IsDisposed)
			{
				foreach (var unit in _compareControl.UnitsContainer)
				{
					if (unit.Editor is VsEditorAdapter && ((VsEditorAdapter)unit.Editor).DocFrame != null)
						result.Add(((VsEditorAdapter)unit.Editor).DocFrame);
				}
			}
			return result;
		}

		/// <summary>
		/// Only units in VisibleUnits that have an editor are redrawn.
		/// </summary>
		protected override void UpdateVisuals()
		{
			if (_compareControl != null && !_compareControl.IsDisposed)
			{
				foreach (var unit in _compareControl.UnitsContainer.VisibleUnits)
					if (unit.Editor != null)
						unit.Editor.Redraw(true);
			}
		}

		/// <summary>
		/// Repository path and revision are parsed only when none is set yet, and they are stored
		/// only if parsing gave a non-empty path. For any other source control name nothing is
		/// parsed. A file that ends up with a repository path is registered with
		/// ReviewAssistantService.
		/// </summary>
		private void AssociateRepositoryFile(string sourceControl, ComparedFile comparedFile)
		{
			if (string.IsNullOrEmpty(comparedFile.RepositoryFilePath))
			{
				var repoPath = string.Empty;
				var revision = string.Empty;

				if (sourceControl == "TORTOISEHG")
					ParseTortoiseHgPath(comparedFile.File, out repoPath, out revision);
				else if (sourceControl == "TFS")
					ParseTFSPath(comparedFile.Title, out repoPath, out revision);

				if (!string.IsNullOrEmpty(repoPath))
				{
					comparedFile.RepositoryFilePath = repoPath;
					comparedFile.Revision = revision;
				}
			}

			if (!string.IsNullOrEmpty(comparedFile.RepositoryFilePath))
				ReviewAssistantService.AssociateRepositoryFile(sourceControl, comparedFile.File,
					comparedFile.RepositoryFilePath, comparedFile.Revision);
		}

		/// <summary>
		/// The remainder after the temp folder is split on backslashes, and its second segment
		/// gives the revision. For example, a remainder of tmp\foo.cs.r5\bar.txt gives revision
		/// "r5" and repository path \foo\bar.txt. Both the last and the second-to-last dot-pieces
		/// are dropped from that segment. Any path that does not match leaves both outputs empty.
		/// </summary>
		private void ParseTortoiseHgPath(string path, out string repositoryPath, out string revision)
		{
			repositoryPath = string.Empty;
			revision = string.Empty;
			if (path != null)
			{
				var tempPath = Path.GetTempPath();
				// The path must start with the temp folder, compared case-insensitively, and must
				// be longer than it.
				if (path.IndexOf(tempPath, StringComparison.OrdinalIgnoreCase) == 0 && path.Length > tempPath.Length)
				{
					var start = tempPath.Length;
					var len = path.Length - tempPath.Length;
					// A backslash left between the temp prefix and the remainder is skipped.
					if (path[start] == '\\')
					{
						start++;
						len--;
					}

					var parts = path.Substring(start, len).Split('\\');
					// At least three segments and at least three dot-separated pieces in the
					// second segment are needed; otherwise nothing is set.
					if (parts.Length > 2)
					{
						var extParts = parts[1].Split('.');
						if (extParts.Length > 2)
						{
							revision = extParts[extParts.Length - 1];
							parts[1] = string.Join(".", extParts, 0, extParts.Length - 2);
							repositoryPath = "\\" + string.Join("\\", parts, 1, parts.Length - 1);
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads a server path and changeset from a title. For example, "$/Proj/a.cs;C123" has the
		/// dollar sign at 0 and ";C" at 11. It yields repository path "$/Proj/a.cs" and revision
		/// "123".
		/// </summary>
		private void ParseTFSPath(string title, out string repositoryPath, out string revision)
		{
			repositoryPath = string.Empty;
			revision = string.Empty;

			if (title != null)
			{
				var dollarIndex = title.IndexOf('$');
				if (dollarIndex >= 0)
				{
					// The marker is searched only after the dollar sign, and at least one
					// character must follow the C.
					var semicolonCIndex = title.IndexOf(";C", dollarIndex);
					if (semicolonCIndex >= 0 && semicolonCIndex < title.Length - 2)
					{
						var revE = semicolonCIndex + 1;
						// revE starts on the C and moves forward while the next character is a
						// digit, so it ends on the last digit; in the example it goes from 12 to
						// 15.
						while (revE < title.Length - 1 && Char.IsDigit(title[revE + 1]))
							revE++;
						// If no digit follows ";C", both outputs stay empty.
						if (revE > semicolonCIndex + 1)
						{
							revision = title.Substring(semicolonCIndex + 2, revE - semicolonCIndex - 1);
							repositoryPath = title.Substring(dollarIndex, semicolonCIndex - dollarIndex);
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds the comparison control once and wires it up. It relies on SetSite having
		/// registered the frame, and on compare arguments stored under the frame's moniker.
		/// </summary>
		private void InstantiateCompareControl()
		{
			_isInstantiated = true;

			var frame = ServiceProvider.Resolve<IVsWindowFrame>();
			var docFileName = VsDocumentUtils.GetDocumentMoniker(frame);
			// The entry is removed once read, so each stored argument set feeds one control.
			var compareContext = ComparedArgsMap.Instance[docFileName];
			ComparedArgsMap.Instance.Remove(docFileName);

			foreach (var file in compareContext.ToArray())
				AssociateRepositoryFile(compareContext.SourceControl, file);

			var compareControl = new FileCompareControl(ServiceProvider, compareContext,
				new Devart.Shell.Compare.BrowseControl.Parameters(true));

			compareControl.IsVs = true;
			compareControl.Dock = DockStyle.Fill;

			compareControl.RequestUpdateUI += CompareControlUpdateUI;
			compareControl.DocumentNameChanged += CompareControlDocumentNameChanged;
			compareControl.StatusChanged += CompareControlStatusChanged;

			var actionService = compareControl.ActionService;
			// The generic browse action is swapped for the shell-specific one, unless that one is
			// already registered.
			if (!actionService.HasAction<VsBrowseAction>())
			{
				actionService.UnregisterAction(typeof(FileCompare.BrowseAction));
				actionService.RegisterAction(typeof(FileCompare.BrowseAction), typeof(VsBrowseAction));
			}

			actionService.RegisterAction(typeof(VsChooseExtensionAction), typeof(VsChooseExtensionAction));
			actionService.RegisterAction<VsChooseCSExtensionAction>();
			actionService.RegisterAction<VsChooseCppExtensionAction>();
			actionService.RegisterAction<VsChooseHTMLExtensionAction>();
			actionService.RegisterAction<VsChooseTextExtensionAction>();
			actionService.RegisterAction<VsChooseVBExtensionAction>();
			actionService.RegisterAction<VsChooseXMLExtensionAction>();
			actionService.RegisterAction<VsChooseAssemblerExtensionAction>();
			actionService.RegisterAction<VsChoosePascalExtensionAction>();
			actionService.RegisterAction<VsChoosePHPExtensionAction>();
			actionService.RegisterAction<VsChoosePythonExtensionAction>();
			actionService.RegisterAction<VsChooseSQLExtensionAction>();
			actionService.RegisterAction<VsChooseJavaScriptExtensionAction>();
			actionService.RegisterAction<VsChooseTypeScriptExtensionAction>();

			Controls.Add(compareControl);

			RemoveTempPanel();

			VsVSGTooltipHelper.Attach(this);

			_compareControl = compareControl;

			var uiContextTracker = ServiceProvider.GetService(typeof(IUIContextTracker)) as IUIContextTracker;
			if (uiContextTracker != null)
				uiContextTracker.ValidateMergeContext();

			compareControl.LocalOptionsChanged += CompareControlLocalOptionsChanged;

			// Listeners can call GetStructureNavigator at this point, because the field has
			// already been assigned.
			if (StructureNavigatorCreated != null)
				StructureNavigatorCreated(this, EventArgs.Empty);

		}

		private void InputChanged(object sender, ParamEventArgs<IntPtr> e)
		{
			_lastUserActivityTickCount = Environment.TickCount;
		}

		private void CompareControlLocalOptionsChanged(object sender, EventArgs e)
		{
			if (LocalOptionsChanged != null)
				LocalOptionsChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// SetInfo runs only when the shell's active frame is this pane's frame or one of its child
		/// editor frames; otherwise the status change is ignored here.
		/// </summary>
		private void CompareControlStatusChanged(object sender, EventArgs e)
		{
			var selectionObserver = ServiceProvider.Resolve<VsSelectionObserver>();
			IVsWindowFrame activeFrame = selectionObserver.ActiveFrame;
			var frame = ServiceProvider.Resolve<IVsWindowFrame>();
			if (activeFrame == frame ||
				GetChildFrames().Exists(delegate (IVsWindowFrame iframe) { return iframe == activeFrame; }))
				SetInfo();
		}

		#region UI

		public override bool AllowDrop
		{
			get { return true; }
		}

		/// <summary>
		/// AllowDrop is true, but a drag entering the pane itself is shown with no drop effect.
		/// </summary>
		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			drgevent.Effect = DragDropEffects.None;
		}

		/// <summary>
		/// Focus messages are handled here and never reach base.WndProc.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			var WM_SETFOCUS = 7;
			if (m.Msg == WM_SETFOCUS)
			{
				// When user input came after the last focus, focus is passed to the active unit:
				// either its browse control or its editor's document frame. Focus with no new
				// input only updates the timestamp.
				if (_lastUserActivityTickCount > _lastFocusTickCount)
				{
					FileCompareUnit unit = null;
					if (_compareControl != null)
						unit = _compareControl.ActiveUnit as FileCompareUnit;
					if (unit != null)
					{
						if (unit.IsBrowseControlActive)
							unit.ActivateBrowseControl();
						else
						{
							var adapter = unit.Editor as VsEditorAdapter;
							if (adapter != null && adapter.DocFrame != null)
								adapter.DocFrame.Show();
						}
					}
				}
				_lastFocusTickCount = Environment.TickCount;
				return;
			}

			base.WndProc(ref m);
		}

		/// <summary>
		/// The shell refreshes command states only when the active document is a file comparison or
		/// one of its child frames.
		/// </summary>
		private void CompareControlUpdateUI(object sender, EventArgs e)
		{
			var activeFrame = VsDocumentUtils.FrameOfActiveDocument;
			if (VsDocumentUtils.IsFileCompareOrChildFrame(activeFrame))
			{
				var uiShell = ServiceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell;
				if(uiShell != null)
					uiShell.UpdateCommandUI(0);
			}
		}

		/// <summary>
		/// For example, a DocumentName of "a.cs" gives the caption "Code Compare - a.cs".
		/// </summary>
		private void CompareControlDocumentNameChanged(object sender, EventArgs e)
		{
			var docName = string.Format(DefaultDocumentNamePrefix, DocumentName);
			var frame = ServiceProvider.Resolve<IVsWindowFrame>();
			VsDocumentUtils.SetUIHierarchyCaption(frame, docName, true);
		}

		#endregion

		#region Pane

		#region Close

		/// <summary>
		/// Unhooks the control's events and disposes the control, then deletes the file named by
		/// the frame's moniker. It then raises StructureNavigatorClosed and detaches the input
		/// handlers before the base close. Any exception is reported and turned into E_FAIL.
		/// </summary>
		public override int ClosePane()
		{
			try
			{
				if (_compareControl != null)
				{
					_compareControl.RequestUpdateUI -= CompareControlUpdateUI;
					_compareControl.DocumentNameChanged -= CompareControlDocumentNameChanged;
					_compareControl.StatusChanged -= CompareControlStatusChanged;
					_compareControl.LocalOptionsChanged -= CompareControlLocalOptionsChanged;
					_compareControl.Dispose();
					_compareControl = null;
				}

				var frame = ServiceProvider.GetService(typeof(IVsWindowFrame)) as IVsWindowFrame;
				if (frame != null)
					File.Delete(VsDocumentUtils.GetDocumentMoniker(frame));

				if (StructureNavigatorClosed != null)
						StructureNavigatorClosed(this, EventArgs.Empty);

				CompareUnit.TextMessageFilter.Keyboard.InputChanged -= new ParamEventHandler<IntPtr>(InputChanged);
				CompareUnit.TextMessageFilter.Mouse.InputChanged -= new ParamEventHandler<IntPtr>(InputChanged);
	
				base.ClosePane();
			}
			catch (Exception ex)
			{
				VsOperationFailedProvider.HandleException(ex);
				return Microsoft.VisualStudio.VSConstants.E_FAIL;
			}
			return Microsoft.VisualStudio.VSConstants.S_OK;
		}

		#endregion

		/// <summary>
		/// A failing GetProperty or AddAttribute throws, and the catch turns it into E_FAIL, so the
		/// service registrations below are skipped.
		/// </summary>
		public override int SetSite(IServiceProvider psp)
		{
			try
			{
				var sp = new Microsoft.VisualStudio.Shell.ServiceProvider(psp);
				var frame = sp.GetService(typeof(IVsWindowFrame)) as IVsWindowFrame;

				object p;
				ErrorHandler.ThrowOnFailure(frame.GetProperty((int)__VSFPROPID.VSFPROPID_UserContext, out p));
				var userContext = (IVsUserContext)p;
				ErrorHandler.ThrowOnFailure(userContext.AddAttribute(VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_LookupF1, "keyword", "Code Compare"));

				var context = sp.GetService(typeof(SVsTrackSelectionEx)) as IVsTrackSelectionEx;
				context.OnElementValueChange((uint)VSConstants.VSSELELEMID.SEID_UserContext, 0, userContext);

				VsDocumentUtils.SetDocumentViewHelper(frame, this, true);

				// InstantiateCompareControl, CloseSilently and the event handlers later resolve
				// these registrations, so SetSite must run before the frame is first shown.
				ServiceProvider.Add(typeof(IVsWindowFrame), frame);
				ServiceProvider.Add(typeof(VsFileCompareWindowPane), this);
				ServiceProvider.Add(typeof(IFileCompareDocument), this);
				ServiceProvider.Add(typeof(DragDropService), typeof(VsDragDropService));
				ServiceProvider.Add(typeof(ILanguageObtainService), typeof(VsLanguageObtainService));
				ServiceProvider.Add(typeof(VsCommandService), new VsFileCompareCommandService(_parentCommonCommandService));
				ServiceProvider.Add(typeof(IShortcutProvider), typeof(VsShortcutProvider));
			}
			catch (Exception ex)
			{
				VsOperationFailedProvider.HandleException(ex);
				return Microsoft.VisualStudio.VSConstants.E_FAIL;
			}
			return Microsoft.VisualStudio.VSConstants.S_OK;
		}

		#region OleInterop

		/// <summary>
		/// Tries, in order, an editor-level override, then the commands handled directly below,
		/// then the control's command service. An exception gives CANCELED, and anything left
		/// unhandled gives NOTSUPPORTED.
		/// </summary>
		public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
		{
			if (_compareControl == null || _compareControl.IsDisposed)
				return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;

			// ActiveUnit may be null once the control is built; then no editor override is tried.
			var editor = _compareControl.ActiveUnit != null ? _compareControl.ActiveUnit.Editor as VsEditorAdapter : null;
			if (editor != null && editor.DocFrame != null && editor.ExecuteOverridenCommand(pguidCmdGroup, nCmdID))
				return Microsoft.VisualStudio.VSConstants.S_OK;

			try
			{
				if (pguidCmdGroup == Microsoft.VisualStudio.Shell.VsMenus.guidStandardCommandSet97)
				{
					// Only IDs 226, 223 and 331 of this group are handled here. 223 closes the
					// frame, and the other two save the active savable editor, passing true only
					// for 226. Without such an editor they fall through to the command service.
					if ((nCmdID == 226) || (nCmdID == 223) || (nCmdID == 331))
					{
						if (nCmdID == 223)
						{
							var frame = ServiceProvider.GetService(typeof(IVsWindowFrame)) as IVsWindowFrame;
							if (frame != null)
								frame.CloseFrame(CloseCommandOptions);
							return VSConstants.S_OK;
						}
						if (_compareControl.ActiveUnit != null && _compareControl.ActiveUnit.Editor is ISavableEditor)
						{
							((ISavableEditor)_compareControl.ActiveUnit.Editor).Save(nCmdID == 226);
							return VSConstants.S_OK;
						}
					}
				}

				if (_compareControl != null)
				{
					var cmdService = _compareControl.GetService<VsCommandService>();
					if (cmdService != null)
					{
						return cmdService.Exec(_compareControl.GetService(typeof(IActionService)) as IActionService, ref pguidCmdGroup,
											   nCmdID, nCmdexecopt, pvaIn, pvaOut);
					}
				}
			}
			catch (Exception ex)
			{
				VsOperationFailedProvider.HandleException(ex);
				return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_CANCELED;
			}

			// NOTSUPPORTED lets the shell route the command to other command targets.
			return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
		}

		/// <summary>
		/// Status is answered only by the control's command service; with no control or service the
		/// result is NOTSUPPORTED.
		/// </summary>
		public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
		{
			try
			{
				if (_compareControl != null)
				{
					var cmdService = _compareControl.GetService<VsCommandService>();
					if (cmdService != null)
					{
						var res = cmdService.QueryStatus(_compareControl.GetService(typeof(IActionService)) as IActionService,
														 ref pguidCmdGroup, cCmds, prgCmds, pCmdText);
						return res;
					}
				}
			}
			catch (Exception ex)
			{
				VsOperationFailedProvider.HandleException(ex);
				return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_CANCELED;
			}
			return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
		}

		#endregion

		#region IVsPersistDocData

		/// <summary>
		/// Reports 0 while no control exists.
		/// </summary>
		public override int IsDocDataDirty(out int pfIsDirty)
		{
			pfIsDirty = 0;
			try
			{
				if (_compareControl != null)
					pfIsDirty = _compareControl.IsModified ? 1 : 0;
			}
			catch (Exception ex)
			{
				VsOperationFailedProvider.HandleException(ex);
				return Microsoft.VisualStudio.VSConstants.E_FAIL;
			}
			return Microsoft.VisualStudio.VSConstants.S_OK;
		}

		/// <summary>
		/// Each modified savable editor is saved. pfSaveCanceled stays 1 if any Save returns false,
		/// yet every editor is still tried, because &amp;= evaluates its right side each time.
		/// </summary>
		public override int SaveDocData(VSSAVEFLAGS dwSave, out string pbstrMkDocumentNew, out int pfSaveCanceled)
		{
			pbstrMkDocumentNew = null;
			pfSaveCanceled = 1;
			try
			{
				var oK = true;
				foreach (var unit in _compareControl.UnitsContainer)
				{
					if (unit.Editor is ISavableEditor && unit.Editor.Modified)
						oK &= ((ISavableEditor)unit.Editor).Save(false);
				}

				if (oK)
					pfSaveCanceled = 0;
			}
			catch (Exception ex)
			{
				VsOperationFailedProvider.HandleException(ex);
				return Microsoft.VisualStudio.VSConstants.E_FAIL;
			}
			return Microsoft.VisualStudio.VSConstants.S_OK;
		}

		#endregion

		/// <summary>
		/// Gives 1 only when a control exists and is modified, the same result as IsDocDataDirty.
		/// </summary>
		public override int IsDirty(out int pfIsDirty)
		{
			pfIsDirty = _compareControl == null || !_compareControl.IsModified ? 0 : 1;
			try
			{
				if (_compareControl != null && _compareControl.IsModified)
					pfIsDirty = 1;
			}
			catch (Exception ex)
			{
				VsOperationFailedProvider.HandleException(ex);
				return Microsoft.VisualStudio.VSConstants.E_FAIL;
			}
			return Microsoft.VisualStudio.VSConstants.S_OK;
		}

		#region IVsWindowFrameNotify3

		/// <summary>
		/// Frame notifications other than OnShow are accepted without action.
		/// </summary>
		public int OnClose(ref uint pgrfSaveOptions)
		{
			return VSConstants.S_OK;
		}

		public int OnDockableChange(int fDockable, int x, int y, int w, int h)
		{
			return VSConstants.S_OK;
		}

		public int OnMove(int x, int y, int w, int h)
		{
			return VSConstants.S_OK;
		}

		/// <summary>
		/// The first shown state builds the control; later calls only toggle ShowDifferences.
		/// </summary>
		public int OnShow(int fShow)
		{
			try
			{
				bool isVisible = true;
				switch (fShow)
				{
					case FrameShowWinShown:
						if (!_isInstantiated)
						{
							// With per-monitor DPI awareness on, the control is built inside a
							// system-aware DPI scope, and the using block ends that scope
							// afterwards.
							if (DpiAwareness.IsPerMonitorAwarenessEnabled)
							{
								using (DpiAwareness.EnterDpiScope(DpiAwarenessContext.SystemAware))
									InstantiateCompareControl();
							}
							else
								InstantiateCompareControl();

							if (_compareControl.ActiveUnit != null)
							{
								// Focus on the active editor's WPF view is posted with
								// BeginInvoke, so it runs after this handler returns.
								_compareControl.BeginInvoke(new Action(() =>
								{
									var editor = _compareControl.ActiveUnit.Editor as VsWpfEditorAdapter;
									if (editor != null && editor.WpfTextView != null && editor.WpfTextView.VisualElement != null)
									{
										editor.WpfTextView.VisualElement.Focus();
									}
								}));
							}
							_compareControl.RaiseDocumentNameChanging();
						}
						break;
					case FrameShowWinHidden:
					case FrameShowTabDeactivated:
					case FrameShowWinMinimized:
					case FrameShowWinClosed:
					case FrameShowAutoHideSlideBegin:
						isVisible = false;
						break;
				}

				if (_compareControl != null)
				{
					// Restored and activated states leave ShowDifferences as it is. Shown and any
					// unlisted state set it true, and the hidden-type states set it false.
					switch (fShow)
					{
						case FrameShowWinRestored:
						case FrameShowWinActivated:
						case FrameShowTabActivated:
							break;
						default:
							_compareControl.ShowDifferences = isVisible;
							break;
					}
				}
			}
			catch (Exception ex)
			{
				VsOperationFailedProvider.HandleException(ex);
				return Microsoft.VisualStudio.VSConstants.E_FAIL;
			}
			return Microsoft.VisualStudio.VSConstants.S_OK;
		}

		public int OnSize(int x, int y, int w, int h)
		{
			return VSConstants.S_OK;
		}

		#endregion

		#endregion

		#region IStructureNavigateProvider Member

		public event EventHandler StructureNavigatorCreated;

		public event EventHandler StructureNavigatorClosed;

		/// <summary>
		/// Null until the control is built and after ClosePane.
		/// </summary>
		public IStructureNavigator GetStructureNavigator()
		{
			if (_compareControl != null)
				return _compareControl.StructureNavigator;
			return null;
		}

		#endregion

		#region IVsFindTarget Members

		/// <summary>
		/// Each IVsFindTarget member forwards to the active editor's find target. When there is
		/// none it returns E_NOTIMPL, with any out values preset to empty.
		/// </summary>
		public int Find(string pszSearch, uint grfOptions, int fResetStartPoint, IVsFindHelper pHelper, out uint pResult)
		{
			pResult = 0;

			var target = GetVsFindTarget();
			if (target == null)
				return Microsoft.VisualStudio.VSConstants.E_NOTIMPL;

			return target.Find(pszSearch, grfOptions, fResetStartPoint, pHelper, out pResult);
		}

		public int GetCapabilities(bool[] pfImage, uint[] pgrfOptions)
		{
			var target = GetVsFindTarget();
			if (target == null)
				return Microsoft.VisualStudio.VSConstants.E_NOTIMPL;

			return target.GetCapabilities(pfImage, pgrfOptions);
		}

		public int GetCurrentSpan(TextSpan[] pts)
		{
			var target = GetVsFindTarget();
			if (target == null)
				return Microsoft.VisualStudio.VSConstants.E_NOTIMPL;

			return target.GetCurrentSpan(pts);
		}

		public int GetFindState(out object ppunk)
		{
			ppunk = null;

			var target = GetVsFindTarget();
			if (target == null)
				return Microsoft.VisualStudio.VSConstants.E_NOTIMPL;

			return target.GetFindState(out ppunk);
		}

		public int GetMatchRect(RECT[] prc)
		{
			var target = GetVsFindTarget();
			if (target == null)
				return Microsoft.VisualStudio.VSConstants.E_NOTIMPL;

			return target.GetMatchRect(prc);
		}

		public int GetProperty(uint propid, out object pvar)
		{
			pvar = null;

			var target = GetVsFindTarget();
			if (target == null)
				return Microsoft.VisualStudio.VSConstants.E_NOTIMPL;

			return target.GetProperty(propid, out pvar);
		}

		public int GetSearchImage(uint grfOptions, IVsTextSpanSet[] ppSpans, out IVsTextImage ppTextImage)
		{
			ppTextImage = null;

			var target = GetVsFindTarget();
			if (target == null)
				return Microsoft.VisualStudio.VSConstants.E_NOTIMPL;

			return target.GetSearchImage(grfOptions, ppSpans, out ppTextImage);
		}

		public int MarkSpan(TextSpan[] pts)
		{
			var target = GetVsFindTarget();
			if (target == null)
				return Microsoft.VisualStudio.VSConstants.E_NOTIMPL;

			return target.MarkSpan(pts);
		}

		public int NavigateTo(TextSpan[] pts)
		{
			var target = GetVsFindTarget();
			if (target == null)
				return Microsoft.VisualStudio.VSConstants.E_NOTIMPL;

			return target.NavigateTo(pts);
		}

		public int NotifyFindTarget(uint notification)
		{
			var target = GetVsFindTarget();
			if (target == null)
				return Microsoft.VisualStudio.VSConstants.E_NOTIMPL;

			return target.NotifyFindTarget(notification);
		}

		public int Replace(string pszSearch, string pszReplace, uint grfOptions, int fResetStartPoint, IVsFindHelper pHelper, out int pfReplaced)
		{
			pfReplaced = 0;

			var target = GetVsFindTarget();
			if (target == null)
				return Microsoft.VisualStudio.VSConstants.E_NOTIMPL;

			return target.Replace(pszSearch, pszReplace, grfOptions, fResetStartPoint, pHelper, out pfReplaced);
		}

		public int SetFindState(object pUnk)
		{
			var target = GetVsFindTarget();
			if (target == null)
				return Microsoft.VisualStudio.VSConstants.E_NOTIMPL;

			return target.SetFindState(pUnk);
		}

		/// <summary>
		/// The active unit is used only if its editor is a VsWpfEditorAdapter with a document
		/// frame; the frame's view is preferred, with its document data as the fallback.
		/// </summary>
		private IVsFindTarget GetVsFindTarget()
		{
			if (_compareControl != null && _compareControl.ActiveUnit != null)
			{
				var adapter = _compareControl.ActiveUnit.Editor as VsWpfEditorAdapter;
				if (adapter != null && adapter.DocFrame != null)
					return VsDocumentUtils.GetDocumentView<IVsFindTarget>(adapter.DocFrame) ??
						   VsDocumentUtils.GetDocumentData<IVsFindTarget>(adapter.DocFrame);
			}
			return null;
		}

		#endregion IVsFindTarget Members
	}
}
