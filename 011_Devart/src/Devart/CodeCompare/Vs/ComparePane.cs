/*
 * Hosts a file comparison inside a Visual Studio document window and connects it to the shell's
 * command, save, find and window-frame interfaces. SetSite runs first and registers the frame,
 * this pane and several service types in the IoC container. The first OnShow with state 1 then
 * builds a FileCompareControl from the ComparedArgs stored under the frame's file path. After
 * that, most members forward to the control: status, caption, dirty state, saving and command
 * routing. Find calls go to the active editor's document frame instead. ClosePane unhooks the
 * control and the input-filter handlers, disposes the control and deletes the frame's file.
 */
using Devart.CodeCompare;
using Devart.CodeCompare.Vs;
using Devart.Common;
using Devart.Common.IoC;
using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.TextCompare;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

using Devart.Shell.Compare.BrowseControl;
using Devart.Shell.Compare;
namespace Devart.CodeCompare.Vs
{
	/// <summary>
	/// Pane object the shell talks to; it holds no comparison state of its own beyond the control
	/// reference, activation ticks and three event delegates.
	/// </summary>
	internal sealed class ComparePane : VsCompareWindowPane, IStructureNavigateProvider, IFileCompareDocument, IOleCommandTarget, IVsWindowFrameNotify3, IVsFindTarget
	{
		/// <summary>
		/// Dispatcher resolved at construction; SetSite wraps it in a CommandRegistry and registers
		/// that wrapper under the ActionDispatcher type.
		/// </summary>
		private readonly ActionDispatcher actionDispatcher;
		/// <summary>
		/// Subscribes to keyboard and mouse input filters reached through the CompareUnit type, so
		/// any pane instance receives all input ticks; ClosePane removes both handlers again.
		/// </summary>
		public ComparePane(IocServiceProvider serviceProvider) : base(serviceProvider)
		{

			Devart.Shell.TextCompare.CompareUnit.TextMessageFilter.Keyboard.InputChanged += OnUserInput;
			Devart.Shell.TextCompare.CompareUnit.TextMessageFilter.Mouse.InputChanged += OnUserInput;
			// The "as" cast leaves the field null if the service is missing or of another type,
			// and the null is then passed on to CommandRegistry in SetSite.
			actionDispatcher = serviceProvider.GetService(typeof(ActionDispatcher)) as ActionDispatcher;
		}

		/// <summary>
		/// Lock-free subscribe: builds the combined delegate and swaps it in only if the field
		/// still holds the value read; if another thread changed it meanwhile, the loop retries
		/// with the newer value.
		/// </summary>
		internal void AddOptionsChangedHandler(EventHandler handler)
		{
			EventHandler eventHandler = this.optionsChanged;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Combine(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref this.optionsChanged, value, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

		/// <summary>
		/// Mirror of AddOptionsChangedHandler using Delegate.Remove with the same compare-and-swap
		/// retry loop.
		/// </summary>
		internal void RemoveOptionsChangedHandler(EventHandler handler)
		{
			EventHandler eventHandler = this.optionsChanged;
			EventHandler eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler value = (EventHandler)Delegate.Remove(eventHandler2, handler);
				eventHandler = Interlocked.CompareExchange(ref this.optionsChanged, value, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}

		/// <summary>
		/// Only FileCompareUnit units contribute a path, so other unit kinds are skipped; the
		/// result is an empty array before the control is created or after ClosePane clears it.
		/// </summary>
		public string[] GetComparedFiles()
		{
			List<string> list = new List<string>();
			if (compareControl != null)
			{
				foreach (CompareUnit compareUnit in compareControl.UnitsContainer)
				{
					if (compareUnit is FileCompareUnit)
					{
						list.Add(((FileCompareUnit)compareUnit).ComparedFile.File);
					}
				}
			}
			return list.ToArray();
		}

		public override string GetDocumentName()
		{
            if (compareControl != null)
            {
                return compareControl.DocumentName;
            }
			return string.Empty;
		}

		/// <summary>
		/// Returns null both when there is no control and when the control's options are not
		/// FileCompareOptions.
		/// </summary>
		internal FileCompareOptions GetOptions()
		{
			if (compareControl != null)
			{
                return compareControl.Options as FileCompareOptions;
            }
			return null;
		}

		/// <summary>
		/// False until the control exists, so merge commands are never reported before the first
		/// OnShow.
		/// </summary>
		internal bool HasMergeCommands()
		{
			return compareControl != null && compareControl.ShowMergeCommands;
        }

		protected override string GetStatusText()
		{
            if (compareControl != null)
            {
                return compareControl.Status;
            }
			return base.GetStatusText();
		}

		protected override bool IsStatusAnimated()
        {
            if (compareControl != null)
            {
                return compareControl.InProgress;
            }
			return base.IsStatusAnimated();
		}

		/// <summary>
		/// Requires the control to exist: there is no null check here, so calls before the first
		/// OnShow or after ClosePane would throw.
		/// </summary>
		public void ActivateCompare()
		{
            compareControl.Activate();
		}

		/// <summary>
		/// True only when a frame was registered by SetSite and CloseFrame returns 0; a missing
		/// frame gives false rather than throwing.
		/// </summary>
		public bool CloseSilently()
		{
			IVsWindowFrame ivsWindowFrame = ((IocContainer)GetServiceProvider()).Resolve<IVsWindowFrame>();
			return ivsWindowFrame != null && ivsWindowFrame.CloseFrame(65792U) == 0;
		}

		/// <summary>
		/// Collects the separate document frames that editor adapters open for each unit.
		/// OnStatusChanged uses them to recognise that focus is still inside this comparison.
		/// </summary>
		internal List<IVsWindowFrame> GetWindowFrames()
		{
			List<IVsWindowFrame> list = new List<IVsWindowFrame>();
			if (compareControl != null && !compareControl.IsDisposed)
			{
				foreach (CompareUnit compareUnit in compareControl.UnitsContainer)
				{
					if (compareUnit.Editor is VsEditorAdapter && ((VsEditorAdapter)compareUnit.Editor).DocFrame != null)
					{
						list.Add(((VsEditorAdapter)compareUnit.Editor).DocFrame);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Forces a redraw of the editors in visible units only; hidden units and units without an
		/// editor are skipped.
		/// </summary>
		protected override void OnPaneReady()
		{
			if (compareControl != null && !compareControl.IsDisposed)
			{
				foreach (CompareUnit compareUnit in compareControl.UnitsContainer.VisibleUnits)
				{
					if (compareUnit.Editor != null)
					{
						compareUnit.Editor.Redraw(true);
					}
				}
			}
		}

		/// <summary>
		/// Fills in the repository path and revision when they are missing, using one of two
		/// parsers chosen by comparing sourceControl with resolved resource strings. The revision
		/// is copied only when a non-empty path was parsed. The file is associated with the review
		/// service whenever a path exists afterwards, whether parsed or set beforehand. Unknown
		/// source controls skip parsing entirely.
		/// </summary>
		private void RegisterRepositoryFile(string sourceControl, ComparedFile comparedFile)
		{
			if (string.IsNullOrEmpty(comparedFile.RepositoryFilePath))
			{
				string empty = string.Empty;
				string empty2 = string.Empty;
				if (sourceControl == ResourceStrings.ResolveString(-971268173))
				{
					this.ParseTempFilePath(comparedFile.File, out empty, out empty2);
				}
				else if (sourceControl == ResourceStrings.ResolveString(-971268190))
				{
					ParseTitle(comparedFile.Title, out empty, out empty2);
				}
				if (!string.IsNullOrEmpty(empty))
				{
					comparedFile.RepositoryFilePath=empty;
					comparedFile.Revision=empty2;
				}
			}
			if (!string.IsNullOrEmpty(comparedFile.RepositoryFilePath))
			{
				ReviewAssistantService.AssociateRepositoryFile(sourceControl, comparedFile.File, comparedFile.RepositoryFilePath, comparedFile.Revision);
			}
		}

		/// <summary>
		/// Works only on paths under Path.GetTempPath(), compared ordinal and case-insensitive. The
		/// remainder must split on backslashes into at least three segments, and the second segment
		/// must have at least three dot-parts. Otherwise both outputs stay empty.
		/// </summary>
		private void ParseTempFilePath(string filePath, out string repositoryPath, out string revision)
		{
			repositoryPath = string.Empty;
			revision = string.Empty;
			if (filePath != null)
			{
				string text = Path.GetTempPath();
				if (filePath.IndexOf(text, StringComparison.OrdinalIgnoreCase) == 0 && filePath.Length > text.Length)
				{
					int num = text.Length;
					int num2 = filePath.Length - text.Length;
					// Skips one extra backslash in case the temp path did not end with one,
					// shrinking the remainder length to match.
					if (filePath[num] == '\\')
					{
						num++;
						num2--;
					}
					string[] array = filePath.Substring(num, num2).Split(new char[]
					{
						'\\'
					});
					if (array.Length > 2)
					{
						string[] array2 = array[1].Split(new char[]
						{
							'.'
						});
						// Example: a remainder of "d\Foo.cs.x.7\y" gives the revision "7". The
						// second segment keeps only "Foo" and "cs", joined by a resolved
						// separator. The path is then built from the segments from the second
						// onward, so "d" is dropped and "y" is appended.
						if (array2.Length > 2)
						{
							revision = array2[array2.Length - 1];
							array[1] = string.Join(ResourceStrings.ResolveString(-971271677), array2, 0, array2.Length - 2);
							repositoryPath = ResourceStrings.ResolveString(-971268184) + string.Join(ResourceStrings.ResolveString(-971268184), array, 1, array.Length - 1);
						}
					}
				}
			}
		}

		/// <summary>
		/// Looks for a resolved marker at or after the first '$' and reads the digits that begin
		/// two characters past the marker's start. For example, with the marker at index 10 and
		/// digits at 12–14, i stops at 14 and the revision is Substring(12, 3). The repository path
		/// is the text from '$' up to the marker.
		/// </summary>
		private void ParseTitle(string title, out string repositoryPath, out string revision)
		{
			repositoryPath = string.Empty;
			revision = string.Empty;
			if (title != null)
			{
				int num = title.IndexOf('$');
				if (num >= 0)
				{
					int num2 = title.IndexOf(ResourceStrings.ResolveString(-971269040), num);
					// Requires at least two characters after the marker's start, so title[i + 1]
					// in the loop stays in range.
					if (num2 >= 0 && num2 < title.Length - 2)
					{
						int i = num2 + 1;
						while (i < title.Length - 1 && char.IsDigit(title[i + 1]))
						{
							i++;
						}
						// At least one digit is required; otherwise both outputs stay empty.
						if (i > num2 + 1)
						{
							revision = title.Substring(num2 + 2, i - num2 - 1);
							repositoryPath = title.Substring(num, num2 - num);
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds the comparison control once, at the first OnShow with state 1; SetSite must
		/// already have registered the window frame, because it is resolved here.
		/// </summary>
		private void CreateCompareControl()
		{
			// Set first so later OnShow calls never build a second control, even if this method
			// throws partway through.
			this.initialized = true;
			string filePath = Devart.CodeCompare.Vs.VsDocumentUtils.GetFrameFilePath(((IocContainer)GetServiceProvider()).Resolve<IVsWindowFrame>());
			// The args are looked up by the frame's file path and then removed from the shared
			// map, so each entry is consumed exactly once.
			ComparedArgs args = ComparedArgsMap.Instance[filePath];
			ComparedArgsMap.Instance.Remove(filePath);
			foreach (ComparedFile comparedFile in args.ToArray())
			{
				this.RegisterRepositoryFile(args.SourceControl, comparedFile);
			}
			FileCompareControl fileCompareControl = new FileCompareControl(GetServiceProvider(), args, new Parameters(true));
			fileCompareControl.IsVs = true;
			fileCompareControl.Dock = DockStyle.Fill;
			fileCompareControl.RequestUpdateUI += OnRequestUpdateUI;
			fileCompareControl.DocumentNameChanged += OnDocumentNameChanged;
			fileCompareControl.StatusChanged += OnStatusChanged;
			IActionService actionService = fileCompareControl.ActionService;
			// Swaps the generic browse action for the shell-specific one, but only if that one is
			// not already registered.
			if (!actionService.HasAction<VsBrowseAction>())
			{
				actionService.UnregisterAction(typeof(BrowseAction));
				actionService.RegisterAction(typeof(BrowseAction), typeof(VsBrowseAction));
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
			// The control is added and the placeholder panel disposed before the field is
			// assigned. Members that check compareControl still see null until this method has
			// nearly finished.
			base.Controls.Add(fileCompareControl);
			DisposeContentPanel();
			TrialTooltipManager.AttachTooltip(this);
			this.compareControl = fileCompareControl;
			IUIContextTracker iuicontextTracker = GetServiceProvider().GetService(typeof(IUIContextTracker)) as IUIContextTracker;
			if (iuicontextTracker != null)
			{
				iuicontextTracker.ValidateMergeContext();
			}
			this.compareControl.LocalOptionsChanged += this.OnLocalOptionsChanged;
			// Raised last, so subscribers calling GetStructureNavigator already get the new
			// control's navigator.
			EventHandler eventHandler = this.structureNavigatorCreated;
			if (eventHandler != null)
			{
				eventHandler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Records the tick of the latest keyboard or mouse input; WndProc compares it with the
		/// last activation tick.
		/// </summary>
		private void OnUserInput(object sender, ParamEventArgs<IntPtr> args)
		{
			this.lastInputTick = Environment.TickCount;
		}

		private void OnLocalOptionsChanged(object sender, EventArgs args)
		{
			EventHandler eventHandler = optionsChanged;
			if (eventHandler != null)
			{
				eventHandler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Refreshes the status only when the shell's active frame is this pane's frame or one of
		/// its editors' document frames, so a background comparison does not overwrite another
		/// window's status.
		/// </summary>
		private void OnStatusChanged(object sender, EventArgs args)
		{
			IVsWindowFrame name = ((IocContainer)GetServiceProvider()).Resolve<ActiveFrameProvider>().GetActiveFrame();
			// Captures the active frame once in a local so the lambda compares against that same
			// value for each frame in the list.
			if (name == ((IocContainer)GetServiceProvider()).Resolve<IVsWindowFrame>() || this.GetWindowFrames().Exists((IVsWindowFrame x) => x == name))
			{
                this.SetInfo();
			}
		}

		/// <summary>
		/// Reports true while OnDragEnter sets the effect to None, so a drag over the pane itself
		/// shows no drop effect.
		/// </summary>
		public override bool AllowDrop
		{
			get
			{
				return true;
			}
		}

		protected override void OnDragEnter(DragEventArgs e)
		{
			e.Effect = DragDropEffects.None;
		}

		/// <summary>
		/// Handles message 7 itself and never passes it to the base class. If user input happened
		/// after the previous activation, focus moves on to the browse control or the editor's
		/// document frame of the active file unit. The activation tick is updated either way.
		/// </summary>
		protected override void WndProc(ref Message e)
		{
			if (e.Msg == 7)
			{
				if (this.lastInputTick > this.lastActivateTick)
				{
					FileCompareUnit fileCompareUnit = null;
					if (compareControl != null)
					{
						fileCompareUnit = (compareControl.ActiveUnit as FileCompareUnit);
					}
					if (fileCompareUnit != null)
					{
						if (fileCompareUnit.IsBrowseControlActive)
						{
							fileCompareUnit.ActivateBrowseControl();
						}
						else
						{
							VsEditorAdapter vsEditorAdapter = fileCompareUnit.Editor as VsEditorAdapter;
							if (vsEditorAdapter != null && vsEditorAdapter.DocFrame != null)
							{
								vsEditorAdapter.DocFrame.Show();
							}
						}
					}
				}
				this.lastActivateTick = Environment.TickCount;
				return;
			}
			base.WndProc(ref e);
		}

		/// <summary>
		/// Asks the shell to refresh command states only while a comparison frame is the active
		/// window.
		/// </summary>
		private void OnRequestUpdateUI(object sender, EventArgs args)
		{
			if (Devart.CodeCompare.Vs.VsDocumentUtils.IsAnyCompareFrame(Devart.CodeCompare.Vs.VsDocumentUtils.GetActiveWindowFrame()))
			{
				IVsUIShell ivsUishell = GetServiceProvider().GetService(typeof(SVsUIShell)) as IVsUIShell;
				if (ivsUishell != null)
				{
					ivsUishell.UpdateCommandUI(0);
				}
			}
		}

		/// <summary>
		/// The caption is built from a resolved format string with the document name and applied to
		/// this pane's own frame.
		/// </summary>
		private void OnDocumentNameChanged(object sender, EventArgs args)
		{
			string status = string.Format(ResourceStrings.ResolveString(-971272862), GetDocumentName());
			Devart.CodeCompare.Vs.VsDocumentUtils.SetFrameItemCaption(((IocContainer)GetServiceProvider()).Resolve<IVsWindowFrame>(), status, true);
		}

		/// <summary>
		/// Handlers are detached before Dispose, so events raised during disposal no longer reach
		/// this pane. The frame's file path, which also keyed the args map, is then deleted. An
		/// exception at any step skips the remaining steps and returns E_FAIL.
		/// </summary>
		public override int ClosePane()
		{
			int result;
			try
			{
				if (this.compareControl != null)
				{
					this.compareControl.RequestUpdateUI -= OnRequestUpdateUI;
					this.compareControl.DocumentNameChanged -= OnDocumentNameChanged;
					this.compareControl.StatusChanged -= OnStatusChanged;
					compareControl.LocalOptionsChanged -= OnLocalOptionsChanged;
					this.compareControl.Dispose();
					this.compareControl = null;
				}
				IVsWindowFrame vsWindowFrame = GetServiceProvider().GetService(typeof(IVsWindowFrame)) as IVsWindowFrame;
				if (vsWindowFrame != null)
				{
					File.Delete(Devart.CodeCompare.Vs.VsDocumentUtils.GetFrameFilePath(vsWindowFrame));
				}
				EventHandler eventHandler = this.structureNavigatorClosed;
				if (eventHandler != null)
				{
					eventHandler(this, EventArgs.Empty);
				}

				// Detaching these is required; otherwise the input filters would keep calling into
				// this pane after it closes.
				Devart.Shell.TextCompare.CompareUnit.TextMessageFilter.Keyboard.InputChanged -= OnUserInput;
				Devart.Shell.TextCompare.CompareUnit.TextMessageFilter.Mouse.InputChanged -= OnUserInput;
				base.ClosePane();
				result = 0;
			}
			catch (Exception e)
			{
				VsOperationFailedProvider.HandleException(e);
				result = VSConstants.E_FAIL;
			}
			return result;
		}

		/// <summary>
		/// Adds a help lookup attribute to the frame's user context and pushes the context to
		/// selection tracking. It then registers the frame, this pane and shell-specific service
		/// types in the IoC container. An exception skips the remaining registrations and returns
		/// E_FAIL.
		/// </summary>
		public override int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider site)
		{
			int result;
			try
			{
				Microsoft.VisualStudio.Shell.ServiceProvider serviceProvider = new Microsoft.VisualStudio.Shell.ServiceProvider(site);
				IVsWindowFrame ivsWindowFrame = serviceProvider.GetService(typeof(IVsWindowFrame)) as IVsWindowFrame;
				object value;
				ErrorHandler.ThrowOnFailure(ivsWindowFrame.GetProperty(-3010, out value));
				IVsUserContext ivsUserContext = (IVsUserContext)value;
				ErrorHandler.ThrowOnFailure(ivsUserContext.AddAttribute(VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_LookupF1, ResourceStrings.ResolveString(-971269049), ResourceStrings.ResolveString(-971272898)));
				(serviceProvider.GetService(typeof(SVsTrackSelectionEx)) as IVsTrackSelectionEx).OnElementValueChange(5U, 0, ivsUserContext);
				Devart.CodeCompare.Vs.VsDocumentUtils.SetFramePropertyChecked(ivsWindowFrame, this, true);
				((IocContainer)GetServiceProvider()).Add(typeof(IVsWindowFrame), ivsWindowFrame);
				((IocContainer)GetServiceProvider()).Add(typeof(ComparePane), this);
				((IocContainer)GetServiceProvider()).Add(typeof(IFileCompareDocument), this);
				((IocContainer)GetServiceProvider()).Add(typeof(DragDropService), typeof(VsDragDropService));
				((IocContainer)GetServiceProvider()).Add(typeof(ILanguageObtainService), typeof(VsLanguageObtainService));
				((IocContainer)GetServiceProvider()).Add(typeof(ActionDispatcher), new CommandRegistry(this.actionDispatcher));
				((IocContainer)GetServiceProvider()).Add(typeof(IShortcutProvider), typeof(ShortcutProvider));
				result = 0;
			}
			catch (Exception ex)
			{
				VsOperationFailedProvider.HandleException(ex);
				result = VSConstants.E_FAIL;
			}
			return result;
		}

		/// <summary>
		/// Returns not-supported until the control exists. Otherwise routing goes in this order:
		/// the active editor's shortcuts, then closing the frame or saving in the standard command
		/// set, then the control's ActionDispatcher. For the save branch, id 226 calls Save(true)
		/// and 331 calls Save(false). A non-savable editor falls through to the dispatcher.
		/// </summary>
		public int Exec(ref Guid commandGroup, uint commandId, uint options, IntPtr input, IntPtr output)
		{
			if (compareControl == null || compareControl.IsDisposed)
			{
				return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
			}
			VsEditorAdapter vsEditorAdapter = compareControl.ActiveUnit != null ? compareControl.ActiveUnit.Editor as VsEditorAdapter : null;
			if (vsEditorAdapter != null && vsEditorAdapter.DocFrame != null && vsEditorAdapter.TryExecuteShortcut(commandGroup, commandId))
			{
				return 0;
			}
			try
			{
				bool flag = commandGroup == Microsoft.VisualStudio.Shell.VsMenus.guidStandardCommandSet97;
				if (flag && commandId == 223U)
				{
					IVsWindowFrame vsWindowFrame = GetServiceProvider().GetService(typeof(IVsWindowFrame)) as IVsWindowFrame;
					if (vsWindowFrame != null)
					{
						vsWindowFrame.CloseFrame(66560U);
					}
					return 0;
				}
				if (flag && (commandId == 226U || commandId == 331U))
				{
					ISavableEditor savableEditor = compareControl.ActiveUnit.Editor as ISavableEditor;
					if (savableEditor != null)
					{
						savableEditor.Save(commandId == 226U);
						return 0;
					}
				}
				if (compareControl != null)
				{
					ActionDispatcher dispatcher = compareControl.GetService<ActionDispatcher>();
					if (dispatcher != null)
					{
						IActionService service = compareControl.GetService(typeof(IActionService)) as IActionService;
						return dispatcher.ExecuteCommand(service, ref commandGroup, commandId, options, input, output);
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

		/// <summary>
		/// Status queries go through the same dispatcher and action service as Exec, so enablement
		/// matches what Exec would run.
		/// </summary>
		public int QueryStatus(ref Guid commandGroup, uint commandCount, OLECMD[] commands, IntPtr commandText)
		{
			try
			{
				if (compareControl != null)
				{
					ActionDispatcher dispatcher = compareControl.GetService<ActionDispatcher>();
					if (dispatcher != null)
					{
						return dispatcher.QueryCommandStatus(compareControl.GetService(typeof(IActionService)) as IActionService, ref commandGroup, commandCount, commands, commandText);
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

		public override int IsDocDataDirty(out int dirty)
		{
			dirty = 0;
			try
			{
				if (compareControl != null)
				{
					dirty = (compareControl.IsModified ? 1 : 0);
				}
			}
			catch (Exception ex)
			{
				VsOperationFailedProvider.HandleException(ex);
				return VSConstants.E_FAIL;
			}
			return 0;
		}

		/// <summary>
		/// Attempts to save every modified savable editor; "&amp;=" does not short-circuit, so a
		/// failed save does not stop later ones. For example, with three modified editors where the
		/// second returns false, all three are attempted and saveCanceled stays 1. With no modified
		/// editors, saveCanceled becomes 0.
		/// </summary>
		public override int SaveDocData(VSSAVEFLAGS flags, out string newFilePath, out int saveCanceled)
		{
			newFilePath = null;
			saveCanceled = 1;
			try
			{
				bool flag = true;
				foreach (CompareUnit compareUnit in compareControl.UnitsContainer)
				{
					if (compareUnit.Editor is ISavableEditor && ((ITextEditor)compareUnit.Editor).Modified)
					{
						flag &= ((ISavableEditor)compareUnit.Editor).Save(false);
					}
				}
				if (flag)
				{
					saveCanceled = 0;
				}
			}
			catch (Exception ex)
			{
				VsOperationFailedProvider.HandleException(ex);
				return VSConstants.E_FAIL;
			}
			return 0;
		}

		public override int IsDirty(out int dirty)
		{
			dirty = ((compareControl != null && compareControl.IsModified) ? 1 : 0);
			try
			{
				if (this.compareControl != null && this.compareControl.IsModified)
				{
					dirty = 1;
				}
			}
			catch (Exception ex)
			{
				VsOperationFailedProvider.HandleException(ex);
				return VSConstants.E_FAIL;
			}
			return 0;
		}

		/// <summary>
		/// The frame notifications below need no handling, and each returns 0.
		/// </summary>
		public int OnClose(ref uint options)
		{
			return 0;
		}

		public int OnDockableChange(int dockable, int x, int y, int width, int height)
		{
			return 0;
		}

		public int OnMove(int x, int y, int width, int height)
		{
			return 0;
		}

		/// <summary>
		/// The first state 1 creates the control and, when per-monitor DPI awareness is on, does so
		/// inside a system-aware DPI scope. States 0, 3, 5, 7 and 9 turn differences off. States 2,
		/// 4 and 12 leave the setting unchanged. Every other state turns it on.
		/// </summary>
		public int OnShow(int showState)
		{
			try
			{
				bool showDifferences = true;
                switch (showState)
                {
                    case 1:
                        if (!this.initialized)
                        {
                            if (Microsoft.VisualStudio.Utilities.DpiAwareness.IsPerMonitorAwarenessEnabled)
                            {
                                using (Microsoft.VisualStudio.Utilities.DpiAwareness.EnterDpiScope(Microsoft.VisualStudio.Utilities.DpiAwarenessContext.SystemAware))
                                {
                                    CreateCompareControl();
                                }
                            }
                            else
                            {
                                CreateCompareControl();
                            }

                            if (compareControl.ActiveUnit != null)
                            {
                                // BeginInvoke defers focusing until the current message has
                                // finished, after the control is laid out.
                                compareControl.BeginInvoke(new Action(FocusActiveEditor));
                            }
                            // Raised right after creation so the frame caption picks up the
                            // document name.
                            compareControl.RaiseDocumentNameChanging();
                        }
                        break;
                    case 0:
                    case 3:
                    case 5:
                    case 7:
                    case 9:
                        showDifferences = false;
                        break;
                }
                if (this.compareControl != null && showState != 4 && showState != 12 && showState != 2)
                {
                    this.compareControl.ShowDifferences =showDifferences;
                }
			}
			catch (Exception ex)
			{
				VsOperationFailedProvider.HandleException(ex);
				return VSConstants.E_FAIL;
			}
			return 0;
		}

		public int OnSize(int x, int y, int width, int height)
		{
			return 0;
		}

		/// <summary>
		/// Same compare-and-swap subscription pattern as AddOptionsChangedHandler;
		/// CreateCompareControl raises this event.
		/// </summary>
		public event EventHandler StructureNavigatorCreated
		{
			add
			{
				EventHandler eventHandler = this.structureNavigatorCreated;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref this.structureNavigatorCreated, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler eventHandler = this.structureNavigatorCreated;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref this.structureNavigatorCreated, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
		}

		/// <summary>
		/// Raised by ClosePane after the control has been disposed.
		/// </summary>
		public event EventHandler StructureNavigatorClosed
		{
			add
			{
				EventHandler eventHandler = this.structureNavigatorClosed;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref this.structureNavigatorClosed, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler eventHandler = this.structureNavigatorClosed;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref this.structureNavigatorClosed, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
		}

		/// <summary>
		/// Null before the first OnShow and after ClosePane.
		/// </summary>
		public Devart.CodeCompare.IStructureNavigator GetStructureNavigator()
		{
			if (compareControl != null)
			{
				return compareControl.StructureNavigator;
			}
			return null;
		}

		/// <summary>
		/// Each find member forwards to the active editor's find target and returns E_NOTIMPL when
		/// there is none; out parameters are preset so they are defined on that path.
		/// </summary>
		public int Find(string pattern, uint flags, int resetStartPoint, IVsFindHelper helper, out uint result)
		{
			result = 0U;
			IVsFindTarget vsFindTarget = this.GetFindTarget();
			if (vsFindTarget == null)
			{
				return VSConstants.E_NOTIMPL;
			}
			return vsFindTarget.Find(pattern, flags, resetStartPoint, helper, out result);
		}

		public int GetCapabilities(bool[] boolCaps, uint[] grfCaps)
		{
			IVsFindTarget vsFindTarget = this.GetFindTarget();
			if (vsFindTarget == null)
			{
				return VSConstants.E_NOTIMPL;
			}
			return vsFindTarget.GetCapabilities(boolCaps, grfCaps);
		}

		public int GetCurrentSpan(TextSpan[] spans)
		{
			IVsFindTarget vsFindTarget = this.GetFindTarget();
			if (vsFindTarget == null)
			{
				return VSConstants.E_NOTIMPL;
			}
			return vsFindTarget.GetCurrentSpan(spans);
		}

		public int GetFindState(out object state)
		{
			state = null;
			IVsFindTarget vsFindTarget = this.GetFindTarget();
			if (vsFindTarget == null)
			{
				return VSConstants.E_NOTIMPL;
			}
			return vsFindTarget.GetFindState(out state);
		}

		public int GetMatchRect(RECT[] rects)
		{
			IVsFindTarget vsFindTarget = this.GetFindTarget();
			if (vsFindTarget == null)
			{
				return VSConstants.E_NOTIMPL;
			}
			return vsFindTarget.GetMatchRect(rects);
		}

		public int GetProperty(uint propertyId, out object value)
		{
			value = null;
			IVsFindTarget vsFindTarget = this.GetFindTarget();
			if (vsFindTarget == null)
			{
				return VSConstants.E_NOTIMPL;
			}
			return vsFindTarget.GetProperty(propertyId, out value);
		}

		public int GetSearchImage(uint flags, IVsTextSpanSet[] spanSets, out IVsTextImage textImage)
		{
			textImage = null;
			IVsFindTarget vsFindTarget = this.GetFindTarget();
			if (vsFindTarget == null)
			{
				return VSConstants.E_NOTIMPL;
			}
			return vsFindTarget.GetSearchImage(flags, spanSets, out textImage);
		}

		public int MarkSpan(TextSpan[] spans)
		{
			IVsFindTarget vsFindTarget = this.GetFindTarget();
			if (vsFindTarget == null)
			{
				return VSConstants.E_NOTIMPL;
			}
			return vsFindTarget.MarkSpan(spans);
		}

		public int NavigateTo(TextSpan[] spans)
		{
			IVsFindTarget vsFindTarget = this.GetFindTarget();
			if (vsFindTarget == null)
			{
				return VSConstants.E_NOTIMPL;
			}
			return vsFindTarget.NavigateTo(spans);
		}

		public int NotifyFindTarget(uint notification)
		{
			IVsFindTarget vsFindTarget = this.GetFindTarget();
			if (vsFindTarget == null)
			{
				return VSConstants.E_NOTIMPL;
			}
			return vsFindTarget.NotifyFindTarget(notification);
		}

		public int Replace(string search, string replacement, uint flags, int resetStartPoint, IVsFindHelper helper, out int replaced)
		{
			replaced = 0;
			IVsFindTarget vsFindTarget = this.GetFindTarget();
			if (vsFindTarget == null)
			{
				return VSConstants.E_NOTIMPL;
			}
			return vsFindTarget.Replace(search, replacement, flags, resetStartPoint, helper, out replaced);
		}

		public int SetFindState(object state)
		{
			IVsFindTarget vsFindTarget = this.GetFindTarget();
			if (vsFindTarget == null)
			{
				return VSConstants.E_NOTIMPL;
			}
			return vsFindTarget.SetFindState(state);
		}

		/// <summary>
		/// Only a WPF editor adapter with a document frame qualifies. The frame's document view is
		/// preferred, and the frame object is used when the view does not implement IVsFindTarget.
		/// </summary>
		private IVsFindTarget GetFindTarget()
		{
			if (compareControl != null && compareControl.ActiveUnit != null)
			{
				VsWpfEditorAdapter vsWpfEditorAdapter = compareControl.ActiveUnit.Editor as VsWpfEditorAdapter;
				if (vsWpfEditorAdapter != null && vsWpfEditorAdapter.DocFrame != null)
				{
					return VsDocumentUtils.GetDocView<IVsFindTarget>(vsWpfEditorAdapter.DocFrame) ?? VsDocumentUtils.GetFrameObject<IVsFindTarget>(vsWpfEditorAdapter.DocFrame);
				}
			}
			return null;
		}

		/// <summary>
		/// Runs through BeginInvoke from OnShow; only a WPF adapter whose text view has a visual
		/// element receives focus.
		/// </summary>
		private void FocusActiveEditor()
		{
			VsWpfEditorAdapter vsWpfEditorAdapter = this.compareControl.ActiveUnit.Editor as VsWpfEditorAdapter;

			if (vsWpfEditorAdapter != null && vsWpfEditorAdapter.WpfTextView != null && vsWpfEditorAdapter.WpfTextView.VisualElement != null)
			{
				vsWpfEditorAdapter.WpfTextView.VisualElement.Focus();
			}
		}


		/// <summary>
		/// Null until the first OnShow and again after ClosePane; most members check it before use.
		/// </summary>
		private FileCompareControl compareControl;

		/// <summary>
		/// Keeps CreateCompareControl to a single run per pane.
		/// </summary>
		private bool initialized;

		/// <summary>
		/// Environment.TickCount of the last message 7 handled in WndProc.
		/// </summary>
		private int lastActivateTick;

		/// <summary>
		/// Environment.TickCount of the latest keyboard or mouse input from the static filters.
		/// </summary>
		private int lastInputTick;

		/// <summary>
		/// Raised by OnLocalOptionsChanged with this pane as sender.
		/// </summary>
		private EventHandler optionsChanged;

		private EventHandler structureNavigatorCreated;

		private EventHandler structureNavigatorClosed;
	}
}
