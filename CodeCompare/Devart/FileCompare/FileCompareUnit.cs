/*
 * Drives one pane of a file comparison. It owns a browse control above the editor for choosing a
 * path, loads files into the pane, recreates the editor when the path or language extension
 * changes, and follows renames reported by the file observer. The editor lifecycle overrides keep
 * conflict blocks across editor recreation: SetupEditor turns them into tracking spans and
 * OnEditorRemoving reads them back. The nested MissingFileTracker hooks the unit's private events
 * so that a path that no longer exists opens as an empty document with a critical warning, until
 * the user edits or saves it. Disposal schedules a shared delayed garbage collection.
 */
using Devart.Shell;
using Devart.Shell.Compare;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Devart.Common;
namespace Devart.FileCompare
{
	public sealed class FileCompareUnit :
		Devart.Shell.TextCompare.CompareUnit,
		IFileObservationClient
	{
		#region Constructors

		public FileCompareUnit(
			Devart.Common.IoC.IocServiceProvider serviceProvider,
			FileCompareControl compareControl,
			HostPanel hostPanel,
			ComparedFile comparedFile,
			Devart.Shell.TextCompare.UnitIndex unitIndex)
			: base(serviceProvider, compareControl, hostPanel)
		{
			_compareControl = compareControl;
			_comparedFile = comparedFile;
			_unitIndex = unitIndex;

			// The tracker subscribes to this unit's events inside its own constructor, so it must
			// be created before any editor is built. The browse control needs HostPanel to be set
			// already, and CreateBrowseControl throws otherwise.
			_missingFileTracker = new MissingFileTracker(this);
			CreateBrowseControl();
		}

		#endregion // Constructors

		#region Events

		/// <summary>
		/// Raised at the start of UpdateUI. A handler that sets Cancel stops the browse control's
		/// title and path from being overwritten.
		/// </summary>
		private event CancelEventHandler UpdatingDocumentName;
		/// <summary>
		/// Raised in CreateComparableHost before the host is built, which lets MissingFileTracker
		/// blank out a missing file first.
		/// </summary>
		private event EventHandler EditorActivation;
		#endregion // Events

		#region Public properties

		public override HostPanel HostPanel
		{
			get { return base.HostPanel; }
			set
			{
				if (HostPanel != value)
				{
					base.HostPanel = value;
					// Moves the browse control onto the new panel's top area, or detaches it when
					// the panel is set to null.
					_browseControl.Parent = HostPanel != null ? HostPanel.TopPanel : null;
				}
			}
		}

		public ComparedFile ComparedFile { get { return _comparedFile; } }

		public override int InitialLine { get { return _comparedFile.InitialLine; } }

		/// <summary>
		/// Set true when the browse control is activated and false when the editor is activated, so
		/// it tells which of the two last had focus.
		/// </summary>
		public bool IsBrowseControlActive { get; set; }

		public bool IsActiveBrowseControl { get { return _browseControl.IsActive; } }

		#endregion // Public properties

		#region Private members

		/// <summary>
		/// One timer shared by all units. It is static and volatile because every disposed unit
		/// goes through StartTimer.
		/// </summary>
		private static volatile System.Windows.Forms.Timer _timer;
		private static object _shellObject;

		/// <summary>
		/// Debounces a forced garbage collection. The first call creates a one-second timer. A call
		/// made while the timer is still pending stops and restarts it. When it fires, it collects,
		/// waits for finalizers and disposes itself. For example, closing three units 0.5 s apart
		/// gives one collection about one second after the last close.
		/// </summary>
		private static void StartTimer()
		{
			System.Windows.Forms.Timer timer = _timer;
			if (timer == null)
			{
				timer = _timer = new System.Windows.Forms.Timer();
				timer.Interval = 1000;
				timer.Tick += new EventHandler(
					delegate(object sender, EventArgs e)
					{
						System.GC.Collect();
						System.GC.WaitForPendingFinalizers();

						if (_timer != null)
						{
							_timer.Dispose();
							_timer = null;
						}
					});
			}
			else
				timer.Stop();
			timer.Start();
		}

		private void CreateBrowseControl()
		{
			if (HostPanel == null)
				throw new InvalidOperationException("HostPanel must be suppled!");

			_warningControl = new Devart.CodeCompare.WarningControl();
			_warningControl.Visible = false;
			_warningControl.Location = new Point(0, 4);

			// The browse control index is the unit index minus one. The file-mode flag is true for
			// File or Unknown items. A chosen path is passed to BrowseAction, along with whether
			// Ctrl was held at that moment.
			_browseControl = new BrowseControl(ServiceProvider,
				BrowseControlMode.Opendialog,
				(int)_unitIndex - 1,
				this.ComparedFile.Type == ComparedItemType.File || this.ComparedFile.Type == ComparedItemType.Unknown,
				new PathChoosing(
					delegate(BrowseControl control, string selectedPath)
					{
						return _compareControl.ActionService.GetAction<BrowseAction>().Execute(this, selectedPath , (Control.ModifierKeys & Keys.Control) != 0);
					}), _compareControl.GetBrowseParameters());

			MarkingHelper.UpdateMarker(_browseControl.MarkingPicture, this.ComparedFile.Type);

			_browseControl.Dock = DockStyle.Top;
			// The warning control starts hidden inside the browse control's notification panel.
			// OnEditorChanged later fills it with the editor's warnings.
			_browseControl.NotificationPanel.Controls.Add(_warningControl);
			_browseControl.Parent = HostPanel.TopPanel;
			_browseControl.Activated += new EventHandler(BrowseControl_Activated);

			// Failures inside the browse control are reported by the compare control and marked
			// handled, so they are not raised any further.
			_browseControl.OperationFailed += new Devart.Shell.Compare.OperationFailedHandler(
				delegate(object s, OperationFailedEventArgs e)
				{
					_compareControl.OnOperationFailed(e.Exception);
					e.Handled = true;
				});
			_browseControl.TabPressed += new TabEventHandler(_browseControl_TabPressed);
			_browseControl.SetupTooltip(Resources.Strings.BrowseControlTooltip);
			_browseControl.BringToFront();
		}

		/// <summary>
		/// Resolves a path through a COM object created from a class id. The object is created once
		/// and cached in a static field. If the type is missing, the folder lookup returns null or
		/// no string path comes back, the input name is returned unchanged.
		/// </summary>
		public string GetFileNameFromLink(string linkFileName)
		{
			if (_shellObject == null)
			{
				Type shellType = Type.GetTypeFromCLSID(new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8"));
				if (shellType != null)
					_shellObject = Activator.CreateInstance(shellType);
			}

			if (_shellObject != null)
			{
				object folder = _shellObject.GetType().InvokeMember("NameSpace", BindingFlags.InvokeMethod, null, _shellObject, new object[] { linkFileName });
				if (folder != null)
				{
					object folderItem = folder.GetType().InvokeMember("Self", BindingFlags.GetProperty, null, folder, null);

					// Reads the item's path; falls back to the input if none is given.
					object itemPath = folderItem != null ? folderItem.GetType().InvokeMember("Path", BindingFlags.GetProperty, null, folderItem, null) : null;
					return (itemPath as string) ?? linkFileName;
				}
			}
			return linkFileName;
		}

		#endregion // Private members

		#region Public methods

		/// <summary>
		/// Loads a new path into this pane. It returns false only when the user cancels the save
		/// prompt for unsaved edits. Otherwise it updates the ComparedFile, records the path in
		/// history, clears both result containers, rebuilds the editor and results, and raises the
		/// name-change notice.
		/// </summary>
		public bool SetFile(string fileName, bool resetExtension)
		{
			bool IsNew = this.ServiceProvider.Resolve<IStudioFilesHelper>().IsFileNew(this);
			if (!CheckValidity(ref IsNew))
				return false;

			_compareControl.Status = Resources.Strings.LoadingCoreStatus;

			// A failure while resolving a shortcut is swallowed, and the .lnk path itself is used.
			if (Path.GetExtension(fileName) == ".lnk")
			{
				try
				{
					//shell reading: '.lnk' file check
					fileName = GetFileNameFromLink(fileName);
				}
				catch
				{
				}
			}

			// Trailing backslashes are trimmed, so "C:\dir\\" is stored as "C:\dir". The title is
			// cleared so that it is worked out again from the new file.
			this.ComparedFile.File = fileName.TrimEnd(new char[] { '\\' });
			this.ComparedFile.Title = string.Empty;
			if (resetExtension)
				this.ComparedFile.LanguageExt = string.Empty;

			_compareControl.AddToPathHistory(_unitIndex, this.ComparedFile);

			LeftResultsContainer.Clear();
			RightResultsContainer.Clear();

			// Redrawing of the host panel is turned off (wParam 0) while the editor is rebuilt,
			// and the finally block turns it back on (wParam 1) and refreshes, even if the rebuild
			// throws.
			if (HostPanel != null)
				Devart.Common.UnsafeNativeMethods.SendMessage(HostPanel.Handle, 11, 0, 0); //WM_SETREDRAW

			try
			{
				CreateEditor();
				_compareControl.InitializeResults(this);
				UpdateUI();
			}
			finally
			{
				if (HostPanel != null)
				{
					UnsafeNativeMethods.SendMessage(HostPanel.Handle, 11, 1, 0); //WM_SETREDRAW
					HostPanel.Refresh();
				}
				_compareControl.Status = Resources.Strings.WaitCoreStatus;
			}

			_compareControl.RaiseDocumentNameChanging();
			return true;
		}

		/// <summary>
		/// Changes the language extension of the pane. When isVS is false, only the extension and
		/// the browse display are updated and no editor is rebuilt. When isVS is true, the editor
		/// is recreated and any unsaved text is carried over.
		/// </summary>
		public bool SetExtension(string fileExtension, bool isVS)
		{
			string content = null;
			if (isVS)
			{
				// Unsaved text is captured before the editor is recreated, so that it can be put
				// back into the new editor afterwards.
				bool IsNew = this.ServiceProvider.Resolve<IStudioFilesHelper>().IsFileNew(this);
				if (Editor.Modified)
					content = Editor.Text;
				// A new unsaved document that is not a temp file loses its path, so the rebuilt
				// editor is not loaded from disk.
				if (IsNew && !this.ComparedFile.IsTempFile)
					this.ComparedFile.File = string.Empty;
				else // UI saved files only
				{
					if (!File.Exists(this.ComparedFile.File))
					{
						string alertMessage = string.Format(Resources.Strings.NoFileToContentChange, this.ComparedFile.File);
						this.ServiceProvider.Resolve<IMessageService>().ShowMessage(alertMessage, string.Empty, MessageBoxIcon.Warning);
						return true; //returns true to re-enable other functions
					}
				}
			}
			this.ComparedFile.LanguageExt = fileExtension;

			if (isVS)
			{
				CreateEditor();
				if (Editor != null && content != null)
					Editor.Text = content;
			}
			UpdateUI();
			return true;
		}

		#endregion // Public methods

		#region Overridden behavior

		/// <summary>
		/// Unhooks the tracker and the browse control before base disposal. It then starts the
		/// shared timer, so that a garbage collection follows about one second after the last unit
		/// is closed.
		/// </summary>
		public override void Dispose()
		{
			if (_missingFileTracker != null)
			{
				_missingFileTracker.Dispose();
				_missingFileTracker = null;
			}

			if (_browseControl != null)
			{
				MarkingHelper.UpdateMarker(_browseControl.MarkingPicture, ComparedItemType.Unknown);

				_browseControl.Activated -= new EventHandler(BrowseControl_Activated);
				_browseControl.TabPressed -= new TabEventHandler(_browseControl_TabPressed);

				_browseControl.Dispose();
				_browseControl = null;
			}

			StartTimer();
			base.Dispose();
		}

		internal System.Collections.Generic.List<Devart.Shell.Compare.ConflictBlock> ExtractConflictBlocks(bool clearTrackedSpans)
		{
			System.Collections.Generic.List<Devart.Shell.Compare.ConflictBlock> result = new System.Collections.Generic.List<Devart.Shell.Compare.ConflictBlock>();
			Devart.Shell.ISpanTracker tracker = Editor.GetSpanTracker();
			if (tracker != null && this.ComparedFile.ConflictBlocks != null && _compareControl.UnitsContainer.VisibleCount > 2)
			{
				foreach (Devart.Shell.Compare.ConflictBlock block in this.ComparedFile.ConflictBlocks)
				{
					Devart.Shell.IBlockScope scope = tracker.GetTrackingSpan(block.Id);
					if (clearTrackedSpans)
						tracker.RemoveTrackingSpan(block.Id);				// очистка трекинговых спанов на блоках конфликта после использования
					if (scope != null)
						result.Add(new Devart.Shell.Compare.ConflictBlock(block.Id, scope.StartLine, scope.EndLine - scope.StartLine, block.Hash));// update ConflictBlock lines
				}
			}
			return result;
		}

		protected override Devart.Shell.TextCompare.IComparableHost CreateComparableHost()
		{
			// If a memory tracking service is registered and its check rejects this unit, no host
			// is created and null is returned.
			MemoryTrackService memoryService = this.ServiceProvider.CanResolve(typeof(MemoryTrackService)) ? this.ServiceProvider.Resolve<MemoryTrackService>() : null;
			if ((memoryService != null) && !memoryService.CheckMemory(this))
				return null;

			if (EditorActivation != null)
				EditorActivation(this, EventArgs.Empty);

			return this.ServiceProvider.Resolve<IComparableHostFactory>().CreateHost(_compareControl, this);
		}

		protected override void OnEditorChanged()
		{
			// The unit starts getting rename notices here, and OnEditorRemoving stops them.
			ServiceProvider.Resolve<IFileObserver>().Subscribe(this);

			Devart.CodeCompare.WarningCollection warnings = null;
			IWarningProvider editor = this.Editor as IWarningProvider;
			if (editor != null)
				warnings = editor.GetWarnings();

			// The warning list may be null, in which case the warning control gets null.
			SafeInvoker.Invoke(_compareControl, delegate { _warningControl.WarningCollection = warnings; });

			UpdateUI();
			base.OnEditorChanged();
		}

		protected override void OnEditorRemoving()
		{
			// Stored conflict blocks are replaced by their tracked positions before the editor
			// goes away. When two or fewer units are visible, the list comes back empty, so the
			// stored blocks end up cleared.
			System.Collections.Generic.List<Devart.Shell.Compare.ConflictBlock> conflicts = ExtractConflictBlocks(true);
			this.ComparedFile.ConflictBlocks.Clear();
			this.ComparedFile.ConflictBlocks.AddRange(conflicts);

			ServiceProvider.Resolve<IFileObserver>().Unsubscribe(this);

			base.OnEditorRemoving();
		}

		protected override void SetupEditor()
		{
			base.SetupEditor();
			//set up Conflict Blocks
			Devart.Shell.ISpanTracker tracker = Editor.GetSpanTracker();
			if (tracker != null && this.ComparedFile.ConflictBlocks != null)
			{
				foreach (Devart.Shell.Compare.ConflictBlock block in this.ComparedFile.ConflictBlocks)
				{
					var span = new Devart.Shell.TextCompare.BlockScope(block.StartLine, block.EndLine);
					tracker.SetTrackingSpan(block.Id, span);
				}
			}
			Editor.SetProperty(Devart.CodeCompare.FileEditorProperty.IsAbleToChangeSection, true);
		}

		protected override void EditorActivated(object sender, EventArgs e)
		{
			this.IsBrowseControlActive = false;
			base.EditorActivated(sender, e);
		}

		#endregion // Overridden behavior

		#region Private fields

		private readonly FileCompareControl _compareControl;
		private readonly ComparedFile _comparedFile;
		private readonly Devart.Shell.TextCompare.UnitIndex _unitIndex;
		private BrowseControl _browseControl;
		private Devart.CodeCompare.WarningControl _warningControl;
		private MissingFileTracker _missingFileTracker;

		#endregion // Private fields

		#region Private methods

		private void UpdateUI()
		{
			UpdateUI(false);
		}

		/// <summary>
		/// IsNew set to true skips the new-file check, so the stored path is always shown.
		/// Otherwise a file that the studio helper reports as new shows an empty path.
		/// </summary>
		private void UpdateUI(bool IsNew)
		{
			if (UpdatingDocumentName != null)
			{
				CancelEventArgs args = new CancelEventArgs();
				UpdatingDocumentName(this, args);
				// A cancelled update leaves the browse control's title and path as the handler set
				// them.
				if (args.Cancel)
					return;
			}

			if (_browseControl != null)
			{
				_browseControl.Title = this.ComparedFile.Title;
				if (!IsNew && this.ServiceProvider.Resolve<IStudioFilesHelper>().IsFileNew(this))
					_browseControl.InitialPath = string.Empty;
				else
					_browseControl.InitialPath = this.ComparedFile.File;
			}
		}

		#endregion // Private methods

		#region Internal methods

		public void ActivateBrowseControl()
		{
			if (_browseControl != null && !_browseControl.IsDisposed)
				_browseControl.Activate();
		}

		internal bool IsBrowsePathChanged()
		{
			return _browseControl != null && _browseControl.IsChanged;
		}

		internal string GetCurrentBrowsePath()
		{
			if (_browseControl == null)
				return null;

			// Gives the path the user typed if it was changed, and otherwise the path it was
			// initialised with.
			if (_browseControl.IsChanged)
			{
				return _browseControl.CurrentPath;
			}
			else
			{
				return _browseControl.InitialPath;
			}
		}

		/// <summary>
		/// Writes the control's own title and initial path back into it.
		/// </summary>
		internal void ReapplyBrowsePath()
		{
			if (_browseControl != null)
				this.InternalShow(_browseControl.Title, _browseControl.InitialPath);
		}

		internal void SetBrowsePath(string path)
		{
			this.InternalShow(string.Empty, path);
		}

		internal void OpenBrowseDialog()
		{
			if (_browseControl != null && !_browseControl.IsDisposed)
				_browseControl.OpenDialog();
		}

		private void InternalShow(string title, string path)
		{
			if (_browseControl != null)
			{
				_browseControl.Title = title;
				_browseControl.InitialPath = path;
			}
		}

		private void BrowseControl_Activated(object sender, EventArgs e)
		{
			this.IsBrowseControlActive = true;
			// Calls the base handler directly, because this class's EditorActivated override would
			// set IsBrowseControlActive back to false.
			base.EditorActivated(this, EventArgs.Empty);
		}

		private void _browseControl_OperationFailed(object sender, OperationFailedEventArgs e)
		{
			_compareControl.OnOperationFailed(e.Exception);
			e.Handled = true;
		}

		private void _browseControl_TabPressed(object sender, TabEventArgs e)
		{
			// Tab moves focus to the next pane, and Shift+Tab (Forward false) moves it to the
			// previous one.
			if (e.Forward)
				_compareControl.ActionService.GetAction<ActivateNextAction>().Execute();
			else
				_compareControl.ActionService.GetAction<ActivatePreviousAction>().Execute();
		}

		private bool _browseControl_BrowseClicked(BrowseControl sender, string selectedPath)
		{
			return _compareControl.ActionService.GetAction<BrowseAction>().Execute(this, selectedPath, (Control.ModifierKeys & Keys.Control) != 0);
		}

		/// <summary>
		/// Returns false only when the user cancels. A Yes answer saves the editor if it can be
		/// saved and marks the document as not new. A No answer goes on and drops the edits.
		/// </summary>
		private bool CheckValidity(ref bool IsNew)
		{
			if (Editor.Modified)
			{
				string docPath = IsNew ? this.ComparedFile.Title : this.ComparedFile.File;
				string alertMessage = string.Format(Resources.Strings.WarningAskSaveText, docPath);
				switch ((Devart.Shell.Compare.PromptResult)this.ServiceProvider.Resolve<IMessageService>().ShowPromptYesNoCancel(alertMessage, string.Empty))
				{
					case Devart.Shell.Compare.PromptResult.No:
						break;
					case Devart.Shell.Compare.PromptResult.Yes:
						if (Editor is ISavableEditor)
							((ISavableEditor)Editor).Save(false);
						IsNew = false;
						break;
					case Devart.Shell.Compare.PromptResult.Cancel:
						return false;
				}
			}
			return true;
		}
		#endregion // Internal methods
		#region IFileObservationClient Members

		/// <summary>
		/// Follows a rename only if this pane shows the old name and the new name differs.
		/// UpdateUI(true) forces the new path to be shown even for a file the helper still treats
		/// as new.
		/// </summary>
		public void NameChanged(string oldName, string newName)
		{
			if (this.ComparedFile.File == oldName && this.ComparedFile.File != newName)
			{
				this.ComparedFile.File = newName;
				this.ComparedFile.Title = string.Empty;
				UpdateUI(true);
				_compareControl.AddToPathHistory(_unitIndex, this.ComparedFile);
				_compareControl.RaiseDocumentNameChanging();
			}
		}
		/// <summary>
		/// Handles a path that no longer exists on disk. On activation it remembers the name and
		/// empties the ComparedFile, keeping its language extension. While that name is remembered,
		/// it blocks UpdateUI and shows the lost path, then adds a FileNotFoundWarning to the new
		/// editor. Typing or saving removes the warning and stops the tracking.
		/// </summary>
		private sealed class MissingFileTracker : IDisposable
		{
			public MissingFileTracker(FileCompareUnit parent)
			{
				_parent = parent;
				_parent.EditorActivation += new EventHandler(_parent_EditorActivation);
				_parent.EditorChanged += new EventHandler(_parent_EditorChanged);
				// Editor removal drops the editor hooks and clears the remembered name and title,
				// so a later editor starts untracked.
				_parent.EditorRemoving += delegate { Unsubscribe(); };
				_parent.UpdatingDocumentName += new CancelEventHandler(_parent_UpdatingDocumentName);
			}

			public void Dispose()
			{
				_parent.EditorActivation -= _parent_EditorActivation;
				_parent.EditorChanged -= _parent_EditorChanged;
				_parent.UpdatingDocumentName -= _parent_UpdatingDocumentName;
				Unsubscribe();
			}

			private void Unsubscribe()
			{
				if (_parent.Editor != null)
				{
					_parent.Editor.TextChanged -= _editor_TextChanged;
					if (_parent.Editor is ISavableEditor)
						(_parent.Editor as ISavableEditor).Saved -= _editor_Saved;
				}
				// Clearing _fileName here turns off every handler below, since each of them checks
				// it first.
				_oldTitle = null;
				_fileName = null;
			}

			private void ClearWarnings()
			{
				IWarningProvider warningEditor = _parent.Editor as IWarningProvider;
				Devart.CodeCompare.WarningCollection warnings = warningEditor != null ? warningEditor.GetWarnings() : null;
				if (warnings != null)
					warnings.RemoveAll<FileNotFoundWarning>();
			}

			private void _parent_EditorActivation(object sender, EventArgs e)
			{
				// Only a non-empty path that does not exist triggers tracking. SetAsEmpty would
				// clear the language extension, so it is saved first and set again afterwards.
				if (!string.IsNullOrEmpty(_parent.ComparedFile.File) && !File.Exists(_parent.ComparedFile.File))
				{
					_fileName = _parent.ComparedFile.File;
					string lng = _parent.ComparedFile.LanguageExt;
					_parent.ComparedFile.SetAsEmpty();
					_parent.ComparedFile.LanguageExt = lng;
				}
			}

			private void _parent_UpdatingDocumentName(object sender, CancelEventArgs e)
			{
				if (!string.IsNullOrEmpty(_fileName))
				{
					_parent._browseControl.Title = string.Empty;
					_parent._browseControl.InitialPath = _fileName;
					e.Cancel = true;
				}
			}

			private void _parent_EditorChanged(object sender, EventArgs e)
			{
				if (!string.IsNullOrEmpty(_fileName))
				{
					_oldTitle = _parent.ComparedFile.Title;
					IWarningProvider warningEditor = _parent.Editor as IWarningProvider;
					Devart.CodeCompare.WarningCollection warnings = warningEditor != null ? warningEditor.GetWarnings() : null;
					if (warnings != null)
					{
						warnings.Add(new FileNotFoundWarning());
					}

					_parent.Editor.TextChanged += new Devart.Shell.TextChangedEventHandler(_editor_TextChanged);
					if (_parent.Editor is ISavableEditor)
						(_parent.Editor as ISavableEditor).Saved += new EventHandler(_editor_Saved);
				}
			}

			private void _editor_TextChanged(Devart.Shell.ITextEditor sender, Devart.Shell.TextChangedEventArgs e)
			{
				if (!string.IsNullOrEmpty(_fileName))
				{
					ClearWarnings();
					// After the user edits, the document counts as new text: the old title comes
					// back and the path is cleared.
					_parent._browseControl.Title = _oldTitle;
					_parent._browseControl.InitialPath = string.Empty;
					Unsubscribe();
				}
			}

			private void _editor_Saved(object sender, EventArgs e)
			{
				if (!string.IsNullOrEmpty(_fileName))
				{
					ClearWarnings();
					// Unsubscribe clears _fileName before UpdateUI runs. Otherwise
					// UpdatingDocumentName would cancel the update and the saved path would not be
					// shown.
					Unsubscribe();
					_parent.UpdateUI();
				}
			}

			#region Private fields

			private readonly FileCompareUnit _parent;
			private string _oldTitle;
			private string _fileName;

			#endregion // Private fields
		};

		#endregion
	}
}
