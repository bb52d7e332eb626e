/*
 * Hosts a file comparison view on top of the text comparison control, adding code-structure
 * comparison, a structure navigation tree and handling of the result file when the view closes.
 * The constructor records each given path in the path history, runs base initialization inside
 * memory tracking, then creates the navigator and result handler. CodeComparer parses both texts
 * into code element trees, links them and runs the engine over the linked blocks. Each completed
 * comparison carries those trees in a StructureCompareResult, which OnCompareCompleted uses for
 * structure warnings and NavigatorController turns into a tree on a background thread.
 * ResultHandler snapshots file write times at construction and picks the merge result in Dispose.
 * A static license checker, shared by every instance, gates intra-line view mode and structure
 * features.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Devart.Common;
using Devart.Common.IoC;
using Devart.Common.Options;
using Devart.CodeCompare;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Devart.FileCompare.Properties;
using Devart.Shell.Utils;

namespace Devart.FileCompare
{
	public class FileCompareControl : TextCompareControl
	{
		#region Fields

		#region Static Fields

		/// <summary>
		/// Shared by all instances: the first constructed control stores its checker here, and the
		/// static view-mode handler reads it from then on.
		/// </summary>
		private static ILicenseChecker _licenseChecker = null;

		#endregion

		#region Instance Fields

		private readonly ComparedArgs _comparedArgs;
		private readonly BrowseControl.Parameters _browseControlParameters;
		private readonly ResultHandler _resultHandler;
		private readonly NavigatorController _navigatorController;
		/// <summary>
		/// Backing value for IsVs, which IsVsEditors exposes to the base control.
		/// </summary>
		private bool _isVs;
		private bool _disposed = false;
		/// <summary>
		/// Mirrors FileCompareOptions.EnableStructureComparison as of the last
		/// SynchronizeEngineOptions; EnableStructureComparison also requires the license before
		/// returning it.
		/// </summary>
		private bool _canEnableStructureComparison;
		/// <summary>
		/// Holds the DocumentNameChanged subscribers; RaiseDocumentNameChanging invokes it, for
		/// example after each layout change.
		/// </summary>
		private EventHandler _documentNameChanged;
		/// <summary>
		/// Set by the global options handler and cleared in SynchronizeEngineOptions;
		/// CheckGlobalOptionsChanges copies all global options into this control only while it is
		/// set.
		/// </summary>
		private bool _globalOptionsChanged = false;
		#endregion

		#endregion

		#region Constructors

		/// <summary>
		/// Uses a FastTextCompareEngine and the default browse parameters.
		/// </summary>
		public FileCompareControl(IocServiceProvider serviceProvider, ComparedArgs comparedArgs)
			: this(serviceProvider, comparedArgs, new FastTextCompareEngine(), BrowseControl.Parameters.Default)
		{
		}

		/// <summary>
		/// Same as the first constructor, but with caller-supplied browse parameters.
		/// </summary>
		public FileCompareControl(IocServiceProvider serviceProvider, ComparedArgs comparedArgs, BrowseControl.Parameters browseControlParameters)
			: this(serviceProvider, comparedArgs, new FastTextCompareEngine(), browseControlParameters)
		{
		}

		/// <summary>
		/// Main constructor; the other two delegate here with a FastTextCompareEngine.
		/// </summary>
		public FileCompareControl(IocServiceProvider serviceProvider, ComparedArgs comparedArgs, ITextCompareEngine engine, BrowseControl.Parameters browseControlParameters)
			: base(serviceProvider, engine, false)
		{
			// Checked first because the history loop below and later overrides read _comparedArgs.
			if (comparedArgs == null)
				throw new ArgumentNullException("comparedArgs");
			_comparedArgs = comparedArgs;
			_browseControlParameters = browseControlParameters;
			// Visits the four slots by casting i + 1 to UnitIndex, so i = 0 gives (UnitIndex)1 and
			// i = 3 gives (UnitIndex)4; only slots that have a file get a history entry.
			for (int i = 0; i < 4; i++)
			{
				UnitIndex unitIndex = (UnitIndex)(i + 1);
				ComparedFile comparedFile = comparedArgs.GetComparedFile(unitIndex);
				if (comparedFile != null)
					AddToPathHistory(unitIndex, comparedFile);
			}
			// Memory tracking brackets only base initialization; the finally ends tracking even
			// when Initialize throws.
			if (ServiceProvider.CanResolve(typeof(MemoryTrackService)))
				ServiceProvider.Resolve<MemoryTrackService>().BeginTrackMemory();
			try
			{
				base.Initialize();
			}
			finally
			{
				if (ServiceProvider.CanResolve(typeof(MemoryTrackService)))
					ServiceProvider.Resolve<MemoryTrackService>().EndTrackMemory();
			}
			// These two fields stay null until base initialization has finished, which is why
			// ShowMergeCommands and Dispose test them for null.
			_navigatorController = new NavigatorController(this);
			_resultHandler = new ResultHandler(this);
			// Only the first control to get here stores a checker; later calls return at once.
			RegisterLicenseChecker(GetService<ILicenseChecker>());
			// Keeps this control in step with global option edits; Dispose removes the handler
			// when disposing.
			GlobalServices.OptionsStorage.GetOptions<FileCompareOptions>().OptionChanged += myOptions_OptionChanged;
		}


		#endregion

		#region Events

		/// <summary>
		/// Custom accessors store subscribers in _documentNameChanged with Delegate.Combine and
		/// Delegate.Remove.
		/// </summary>
		public event EventHandler DocumentNameChanged
		{
			add { _documentNameChanged = (EventHandler)Delegate.Combine(_documentNameChanged, value); }
			remove { _documentNameChanged = (EventHandler)Delegate.Remove(_documentNameChanged, value); }
		}

		#endregion

		#region Methods

		#region Static Methods

		/// <summary>
		/// Stores the checker and hooks the static ViewModeChanger event only while no checker is
		/// stored yet, so the handler is attached once for every control.
		/// </summary>
		private static void RegisterLicenseChecker(ILicenseChecker licenseChecker)
		{
			if (_licenseChecker != null)
				return;

			_licenseChecker = licenseChecker;
			ViewModeAction.ViewModeChanger += viewModeChanger_ViewModeChanger;
		}

		/// <summary>
		/// Cancels the requested view mode change when the intra-line feature is not licensed.
		/// </summary>
		private static void viewModeChanger_ViewModeChanger(object sender, CancelEventArgs e)
		{
			if (!_licenseChecker.CheckLicense(ProFeature.IntraLine))
				e.Cancel = true;
		}

		#endregion

		#region Instance Methods

		/// <summary>
		/// Applies UseOutlining and PreventShowResultChoiceDialog right away; the remaining options
		/// are only marked as changed and are copied later by CheckGlobalOptionsChanges.
		/// </summary>
		private void myOptions_OptionChanged(object sender, CompareOptionsChangeEventArgs e)
		{
			_globalOptionsChanged = true;
			var options = GlobalServices.OptionsStorage.GetOptions<FileCompareOptions>();
			Options.UseOutlining = options.UseOutlining;
			((FileCompareOptions) Options).PreventShowResultChoiceDialog = options.PreventShowResultChoiceDialog;
		}

		#endregion

		#endregion

		#region Properties

		#region Instance Properties

		/// <summary>
		/// Resolved from the service provider on each read, not cached.
		/// </summary>
		public ILanguageObtainService LanguageObtainService
		{
			get { return ServiceProvider.Resolve<ILanguageObtainService>(); }
		}

		/// <summary>
		/// Resolvable because InitializeServices registers the QWParserProvider type.
		/// </summary>
		public QWParserProvider QWParserProvider
		{
			get { return ServiceProvider.Resolve<QWParserProvider>(); }
		}

		/// <summary>
		/// True only when the structure comparison license check passes and the options last
		/// synchronized enabled it.
		/// </summary>
		public bool EnableStructureComparison
		{
			get
			{
				if (!GetService<ILicenseChecker>().CheckLicense(ProFeature.StructureComparison))
					return false;
				return _canEnableStructureComparison;
			}
		}

		/// <summary>
		/// True only when every visible unit has a parser type and all share the same one. For
		/// example, two C# panes give true, while C# beside a type of None, or beside a different
		/// parser type, gives false. No visible units gives true. When false, existing structure
		/// warnings are removed as a side effect.
		/// </summary>
		public bool AvailableStructureComparison
		{
			get
			{
				bool result = true;
				CodeParserEnum lastType = CodeParserEnum.None;
				foreach (CompareUnit unit in UnitsContainer.VisibleUnits)
				{
					CodeParserEnum type = LanguageObtainService.GetLanguageParserType(unit as FileCompareUnit);
					if ((lastType != CodeParserEnum.None && lastType != type) || type == CodeParserEnum.None)
					{
						result = false;
						break;
					}
					lastType = type;
				}

				if (!result)
					RemoveStructureWarnings();

				return result;
			}
		}

		public StructureNavigator StructureNavigator
		{
			get { return GetNavigatorController().GetNavigator();  }
		}

		public bool IsVs
		{
			get { return _isVs; }
			set { _isVs = value; }
		}

		public override bool IsVsEditors
		{
			get { return IsVs; }
		}

		/// <summary>
		/// Follows the unit chain from the first visible unit and joins each unit's title, or its
		/// file name when the title is empty, with " - ". For example, untitled files a.cs and b.cs
		/// give "a.cs - b.cs". The walk stops at the first unit that is null or not a
		/// FileCompareUnit.
		/// </summary>
		public string DocumentName
		{
			get
			{
				var filenames = new List<string>();
				FileCompareUnit unit = UnitsContainer[UnitsMapping.FirstVisibleUnitIndex] as FileCompareUnit;
				while (unit != null)
				{
					string name = string.Empty;
					if (string.IsNullOrEmpty(unit.ComparedFile.Title))
						name = Path.GetFileName(unit.ComparedFile.File);
					else
						name = unit.ComparedFile.Title;
					filenames.Add(name);
					unit = UnitsMapping.GetNextUnit(unit) as FileCompareUnit;
				}
				return string.Join(" - ", filenames.ToArray());
			}
		}

		/// <summary>
		/// Merge commands also show when any compared file has a type other than None or
		/// NotDefined.
		/// </summary>
		public override bool ShowMergeCommands
		{
			get { return base.ShowMergeCommands || (_resultHandler != null && _resultHandler.HasComparableFiles()); }
		}

		/// <summary>
		/// False when no compared arguments are held or they don't ask for NoActivate.
		/// </summary>
		public override bool NoActivate
		{
			get { return _comparedArgs != null && _comparedArgs.NoActivate; }
		}

		#endregion

		#endregion

		#region Methods

		#region Instance Methods

		/// <summary>
		/// Returns the browse parameters given to the constructor.
		/// </summary>
		internal BrowseControl.Parameters GetBrowseParameters()
		{
			return _browseControlParameters;
		}

		private NavigatorController GetNavigatorController()
		{
			return _navigatorController;
		}

		/// <summary>
		/// Returns the first compared file whose Type matches, or null when none does.
		/// </summary>
		internal ComparedFile GetComparedFile(ComparedItemType type)
		{
			ComparedFile[] files = _comparedArgs.ToArray();
			foreach (ComparedFile file in files)
				if (file.Type == type)
					return file;
			return null;
		}

		/// <summary>
		/// Checks every unit in the container, hidden ones included, comparing paths with
		/// PathHelper.PathsAreEqual.
		/// </summary>
		public bool IsFileAlreadyOpened(string filePath)
		{
			foreach (CompareUnit unit in UnitsContainer)
				if (PathHelper.PathsAreEqual(((FileCompareUnit) unit).ComparedFile.File, filePath))
					return true;
			return false;
		}

		/// <summary>
		/// When every visible unit is without an editor or reported new, the first visible unit is
		/// chosen; otherwise the last. For example, two saved files with editors give the last
		/// pane. No visible units give null.
		/// </summary>
		public override CompareUnit GetDefaultActiveUnit()
		{
			var units = new List<CompareUnit>(UnitsContainer.VisibleUnits);
			if (units.Count == 0)
				return null;
			if (AllUnitsModified(units))
				return units[0];
			else
				return units[units.Count - 1];
		}

		public void RaiseDocumentNameChanging()
		{
			if (_documentNameChanged != null)
				_documentNameChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Copies the whole global FileCompareOptions into this control, but only after an option
		/// change has been seen since the last engine synchronization.
		/// </summary>
		public void CheckGlobalOptionsChanges()
		{
			if (_globalOptionsChanged)
				Options.Assign(GlobalServices.OptionsStorage.GetOptions<FileCompareOptions>());
		}

		#endregion

		#region Actions

		/// <summary>
		/// Does nothing when the slot is empty or is not a FileCompareUnit.
		/// </summary>
		public void ActivateBrowseControl(UnitIndex unitIndex)
		{
			FileCompareUnit unit = UnitsContainer[unitIndex] as FileCompareUnit;
			if (unit != null)
				unit.ActivateBrowseControl();
		}

		/// <summary>
		/// Fixes the file that Finish will treat as the result, bypassing its change detection and
		/// choice dialog.
		/// </summary>
		public void AcceptFile(ComparedFile acceptedFile)
		{
			_resultHandler.SetAcceptedFile(acceptedFile);
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Returns false at the first unit that has an editor and is not reported new by
		/// IStudioFilesHelper; an empty list returns true.
		/// </summary>
		private bool AllUnitsModified(List<CompareUnit> unitList)
		{
			IStudioFilesHelper studioFilesHelper = ServiceProvider.Resolve<IStudioFilesHelper>();
			foreach (CompareUnit unit in unitList)
			{
				FileCompareUnit fileCompareUnit = unit as FileCompareUnit;
				if (fileCompareUnit.Editor != null && !studioFilesHelper.IsFileNew(fileCompareUnit))
				{
					return false;
				}
			}
			return true;
		}

		#endregion


		/// <summary>
		/// Skips null, empty, temporary and nonexistent paths. The history list is picked by
		/// (int)unitIndex - 1, so UnitIndex value 1 uses list 0. Any failure goes to
		/// OnOperationFailed instead of escaping, so the constructor loop is not stopped by history
		/// errors.
		/// </summary>
		internal void AddToPathHistory(UnitIndex unitIndex, ComparedFile file)
		{
			try
			{
                if (file != null && !string.IsNullOrEmpty(file.File) && !file.IsTempFile && System.IO.File.Exists(file.File))
                    PathHistoryStore.GetFiles((int)unitIndex - 1).AddHistory(file.File);
			}
			catch (Exception ex)
			{
				OnOperationFailed(ex);
			}
		}

		#region Overrides of TextCompareControl

		/// <summary>
		/// With more than two compared files: horizontal layout shows Left and Right, vertical
		/// shows Left and Base, and any other layout shows all three only when structure comparison
		/// is licensed. Otherwise, and with two or fewer files, the base layout is used.
		/// </summary>
		protected override LayoutInfo InitializeLayoutInfo
		{
			get
			{
				if (_comparedArgs.ToArray().Length > 2)
				{
					if (_comparedArgs.ComparisonLayout == ComparisonLayout.HorizontalLayout)
						return new LayoutInfo(UnitIndex.Left, UnitIndex.Right, UnitIndex.None, UnitIndex.None);
					else if (_comparedArgs.ComparisonLayout == ComparisonLayout.VerticalLayout)
						return new LayoutInfo(UnitIndex.Left, UnitIndex.None, UnitIndex.Base, UnitIndex.None);
					else if (GetService<ILicenseChecker>().CheckLicense(ProFeature.StructureComparison))
						return new LayoutInfo(UnitIndex.Left, UnitIndex.Right, UnitIndex.Base, UnitIndex.None);
				}

				return base.InitializeLayoutInfo;
			}
		}

		/// <summary>The base of a merge is its base file, wherever it stands; else the third pane.</summary>
		protected override CompareUnit MergeBaseUnit
		{
			get
			{
				foreach (FileCompareUnit unit in UnitsContainer)
					if (unit.ComparedFile.Type == ComparedItemType.BaseFile)
						return unit;
				return base.MergeBaseUnit;
			}
		}

		/// <summary>A slot can be shown when the comparison has a file for it.</summary>
		public override bool CanShowUnit(UnitIndex index)
		{
			return _comparedArgs.GetComparedFile(index) != null || base.CanShowUnit(index);
		}

		/// <summary>
		/// Registers the control itself and the QWParserProvider type, so both can be resolved
		/// through the service provider.
		/// </summary>
		protected override void InitializeServices()
		{
			base.InitializeServices();
			ServiceProvider.Add(typeof(FileCompareControl), this);
			ServiceProvider.Add(typeof(QWParserProvider), typeof(QWParserProvider));
		}

		/// <summary>
		/// Registers the file comparison actions first and the base control's actions last.
		/// </summary>
		protected override void RegisterActions()
		{
			ActionService.RegisterAction<BrowseAction>();
			ActionService.RegisterAction<StartRefreshAction>();
			ActionService.RegisterAction<ActivateNextAction>();
			ActionService.RegisterAction<ActivatePreviousAction>();
			ActionService.RegisterAction<ActivateFirstAction>();
			ActionService.RegisterAction<ActivateSecondAction>();
			ActionService.RegisterAction<ActivateThirdAction>();
			ActionService.RegisterAction<ActivateFirstPathAction>();
			ActionService.RegisterAction<ActivateSecondPathAction>();
			ActionService.RegisterAction<ActivateThirdPathAction>();
			ActionService.RegisterAction<StructureComparisonAction>();
			ActionService.RegisterAction<ShowBaseFileAction>();

			ActionService.RegisterAction<HorizontalLayoutAction>();
			ActionService.RegisterAction<IgnoreWhitespacesAction>();
			ActionService.RegisterAction<IgnoreCommentsAction>();
			ActionService.RegisterAction<IgnoreLineBreaksAction>();
			ActionService.RegisterAction<IgnoreCaseAction>();
			ActionService.RegisterAction<SimilarLinesDetectionAction>();

			ActionService.RegisterAction<OpenFirstFileAction>();
			ActionService.RegisterAction<OpenSecondFileAction>();
			ActionService.RegisterAction<OpenThirdFileAction>();
			ActionService.RegisterAction<FileComparisonByWordAction>();
			ActionService.RegisterAction<FileComparisonByLineAction>();
			ActionService.RegisterAction<ToggleUnchangedRegionsAction>();
			ActionService.RegisterAction<CycleInputFocusByTabAction>();
			ActionService.RegisterAction<AcceptBaseAction>();
			ActionService.RegisterAction<AcceptMineAction>();
			ActionService.RegisterAction<AcceptResultAction>();
			ActionService.RegisterAction<AcceptTheirsAction>();
			base.RegisterActions();
		}

		protected override CompareUnit CreateUnitInstance(UnitIndex unitIndex, HostPanel hostPanel)
		{
			// The fourth pane (Show Base) shows the base file.
			ComparedFile comparedFile = (unitIndex == UnitIndex.Forth ? GetComparedFile(ComparedItemType.BaseFile) : null) ?? _comparedArgs.GetComparedFile(unitIndex);
			// A slot without a file gets an empty ComparedFile that borrows the language extension
			// of the first unit with a real editor, so an empty pane beside a source file uses
			// that file's extension.
			if (comparedFile == null)
			{
				string langExt = string.Empty;
				foreach (CompareUnit compareUnit in UnitsContainer)
					if (!(compareUnit.Editor is IStubTextEditor))
					{
						string ext = (compareUnit as FileCompareUnit).ComparedFile.LanguageExt;
						if (!string.IsNullOrEmpty(ext))
						{
							langExt = ext;
							break;
						}
					}
				comparedFile = new ComparedFile();
				comparedFile.LanguageExt = langExt;
			}
			CompareUnit compreUnit = new FileCompareUnit(ServiceProvider, this, hostPanel, comparedFile, unitIndex);
			return compreUnit;
		}


		/// <summary>
		/// After base synchronization the pending global-change flag is cleared. Each step below
		/// sets shouldRecompare only when a value actually changes.
		/// </summary>
		protected override void SynchronizeEngineOptions(out bool shouldRecompare)
		{
			base.SynchronizeEngineOptions(out shouldRecompare);
			_globalOptionsChanged = false;
			CodeComparer comparer = ComparerManager.Comparer as CodeComparer;
			if (comparer != null)
			{
				// The structure threshold is ComparisonQuality times 50; for example, quality 3
				// gives 150, and it is passed to ElementLinker on the next comparison.
				int newCompareThreshold = Options.ComparisonQuality * 50;
				if (comparer.StructureCompareThreshold != newCompareThreshold)
				{
					comparer.StructureCompareThreshold = newCompareThreshold;
					shouldRecompare = true;
				}
			}

			// Turning structure comparison off also removes existing structure warnings from the
			// editors.
			bool newEnableStructureComparison = ((FileCompareOptions) Options).EnableStructureComparison;
			if (_canEnableStructureComparison != newEnableStructureComparison)
			{
				_canEnableStructureComparison = newEnableStructureComparison;
				if (!newEnableStructureComparison)
					RemoveStructureWarnings();

				shouldRecompare = true;
			}
			
			// Similar-line detection is switched off when structure comparison is not licensed,
			// forcing a recompare.
			var teEngine = Engine as ITextCompareEngineEx;
			if (teEngine != null && !GetService<ILicenseChecker>().CheckLicense(ProFeature.StructureComparison) && teEngine.FindSimilarLines)
			{
				teEngine.FindSimilarLines = false;
				shouldRecompare = true;
			}
		}

		/// <summary>
		/// Uses CodeComparer so each completed comparison carries code element trees and their map.
		/// </summary>
		protected override TextCompareControl.TextComparer CreateTextComparer()
		{
			return new CodeComparer(this);
		}

		/// <summary>
		/// Structure comparison is switched off in the fetched options as soon as any compared file
		/// has type Bitmap or Code.
		/// </summary>
		protected override TextCompareOptions CreateOptions()
		{
			FileCompareOptions options = GlobalServices.OptionsStorage.GetOptions<FileCompareOptions>(true);
			ComparedFile[] files = _comparedArgs.ToArray();
			foreach (ComparedFile file in files)
			{
				if (file.Type == ComparedItemType.Bitmap || file.Type == ComparedItemType.Code)
				{
					options.EnableStructureComparison = false;
					break;
				}
			}
			return options;
		}

		/// <summary>
		/// The inapplicable-structure warning is shown on both panes only when structure comparison
		/// is available and enabled, the result has no structure data or fewer than 2 mapped
		/// elements, and both editors hold more than 10 characters. For example, two 500-character
		/// files whose map holds only the root pair (count 1) get the warning.
		/// </summary>
		protected override void OnCompareCompleted(CompareUnit sourceUnit, CompareUnit targetUnit, TextCompareControl.CompareCompletedResult compareCompletedResult)
		{
			if (sourceUnit != null && targetUnit != null)
			{
				StructureCompareResult result = compareCompletedResult as StructureCompareResult;
				bool isStructureDataEnable = AvailableStructureComparison
					&& EnableStructureComparison
					&& (result == null || result.GetElementMap().MappedElementCount < 2)
					&& sourceUnit.Editor != null && sourceUnit.Editor.TextLength > 10
					&& targetUnit.Editor != null && targetUnit.Editor.TextLength > 10;

				DisplayStructureWarning(sourceUnit, isStructureDataEnable);
				DisplayStructureWarning(targetUnit, isStructureDataEnable);
			}
		}

		/// <summary>
		/// Releases the unmanaged resources used by the control and optionally
		/// releases the managed resources.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release
		/// only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			// Must not be run more than once.
			if (_disposed)
				return;

			// Set before any release work, so a second call returns at the guard above.
			_disposed = true;
			if (disposing)
			{
				// The global options handler is removed only on an explicit dispose.
				GlobalServices.OptionsStorage.GetOptions<FileCompareOptions>().OptionChanged -= myOptions_OptionChanged;
			}

			// Base disposal runs first; then the navigator controller is disposed and the result
			// handler's Finish runs, which can show a dialog and copy or delete files.
			base.Dispose(disposing);

			if (GetNavigatorController() != null)
				GetNavigatorController().Dispose();
			if (_resultHandler != null)
				_resultHandler.Finish();

		}

		/// <summary>
		/// After the base layout change, document name subscribers are notified and the merge
		/// context is revalidated when an IUIContextTracker is available.
		/// </summary>
		protected override void LayoutChanged(object sender, EventArgs e)
		{
			base.LayoutChanged(sender, e);
			RaiseDocumentNameChanging();
			IUIContextTracker uiContextTracker = base.ServiceProvider.GetService(typeof(IUIContextTracker)) as IUIContextTracker;
			if (uiContextTracker != null)
			{
				uiContextTracker.ValidateMergeContext();
			}
		}

		/// <summary>
		/// Clears every StructureWarning from all units' editors, hidden units included.
		/// </summary>
		private void RemoveStructureWarnings()
		{
			foreach (CompareUnit unit in UnitsContainer)
			{
				IWarningProvider warningProvider = unit.Editor as IWarningProvider;
				if (warningProvider != null)
				{

					var warnings = warningProvider.GetWarnings();
					if (warnings != null)
						warnings.RemoveAll<StructureWarning>();
				}
			}
		}

		/// <summary>
		/// A critical warning on the pane always forces the warning to be removed. Otherwise it is
		/// added once when enabled and removed when not, using a fresh InapplicableStructureWarning
		/// for the lookup.
		/// </summary>
		private void DisplayStructureWarning(CompareUnit unit, bool isStructureDataEnable)
		{
			IWarningProvider warningProvider = unit.Editor as IWarningProvider;
			if (warningProvider != null)
			{

				var warnings = warningProvider.GetWarnings();
				if (warnings != null)
				{
					InapplicableStructureWarning warning = new InapplicableStructureWarning();
					if (warnings.ContainsCritialWarning())
						isStructureDataEnable = false;
					if (isStructureDataEnable)
					{
						if (!warnings.Contains(warning))
							warnings.Add(warning);
					}
					else
						warnings.Remove(warning);
				}
			}
		}
		#endregion
		#endregion

		#region Classes

		#region Nested Classes

		#region ResultHandler sub-class

		/// <summary>
		/// Tracks which compared files changed during the session and, in Finish, decides which
		/// file becomes the merge result and reports it through OnCloseCompare.
		/// </summary>
		private sealed class ResultHandler
		{
			#region Fields

			/// <summary>
			/// One write time per item type, captured when the handler is created, used as the
			/// baseline for change detection.
			/// </summary>
			private readonly Dictionary<ComparedItemType, DateTime> _comparedFilesLastWriteTimeMap;
			private readonly FileCompareControl _compareControl;
			/// <summary>
			/// Set by AcceptFile; when present, Finish uses it without checking write times.
			/// </summary>
			private ComparedFile _acceptedComparedFile;
			#endregion

			#region Construction

			public ResultHandler(FileCompareControl compareControl)
			{
				_compareControl = compareControl;
				_comparedFilesLastWriteTimeMap = new Dictionary<ComparedItemType, DateTime>();
				Initialize();
			}

			#endregion

			#region Methods

			/// <summary>
			/// True when any compared file has a type other than None or NotDefined.
			/// </summary>
			public bool HasComparableFiles()
			{
				foreach (ComparedFile comparedFile in ComparedArgs.ToArray())
					if (IsComparedFileEditable(comparedFile))
						return true;
				return false;
			}

			private ComparedArgs ComparedArgs
			{
				get { return _compareControl._comparedArgs; }
			}

			public void SetAcceptedFile(ComparedFile acceptedFile)
			{
				_acceptedComparedFile = acceptedFile;
			}

			/// <summary>
			/// The accepted file wins when set. Otherwise, with comparable files, the files changed
			/// since construction are gathered and a single change is used directly when the
			/// preference says so; else the choice dialog asks. Without comparable files, files
			/// with an original path are copied back when changed and temporary copies are deleted.
			/// </summary>
			public void Finish()
			{
				ComparedFile fileToMerge = _acceptedComparedFile;
				if (HasComparableFiles())
				{
					if (fileToMerge == null)
					{
						var changedUnits = new List<ComparedFile>();
						foreach (ComparedFile comparedFile in ComparedArgs.ToArray())
						{
							if (IsComparedFileEditable(comparedFile))
							{
								if (File.Exists(comparedFile.File))
								{
									// Looks up the baseline by type; the timestamp from
									// construction is compared with the current write time.
									DateTime lastWriteDateTime = _comparedFilesLastWriteTimeMap[comparedFile.Type];
									DateTime newWriteDateTime = GetLastWriteTime(comparedFile);
									if (lastWriteDateTime != newWriteDateTime)
										changedUnits.Add(comparedFile);
								}
							}
						}
						if (changedUnits.Count > 0)
						{
							// For example, only the first file changed and
							// PreventShowResultChoiceDialog is set: that file is used with no
							// dialog.
							if (changedUnits.Count == 1 && ((FileCompareOptions)_compareControl.Options).PreventShowResultChoiceDialog)
								fileToMerge = changedUnits[0];
							else
							{
								using (ResultChoiceForm form = new ResultChoiceForm(GetComparedFiles(), changedUnits))
								{
									var options = GlobalServices.OptionsStorage.GetOptions<FileCompareOptions>();
									form.PreventShowResultChoiceDilog = options.PreventShowResultChoiceDialog;
									// Cancelling leaves fileToMerge null, and the dialog's
									// preference is saved only on OK.
									if (form.ShowDialog() == DialogResult.OK)
									{
										fileToMerge = form.ChoosedComparedFile;
										options.PreventShowResultChoiceDialog = form.PreventShowResultChoiceDilog;
									}
								}
							}
						}
					}
				}
				else
				{
					foreach (ComparedFile comparedFile in ComparedArgs.ToArray())
					{
						if (!string.IsNullOrEmpty(comparedFile.OriginalFilePath))
						{
							// Copies the working file back over the original only when its write
							// time differs from OriginalFileDate.
							if (comparedFile.OriginalFileDate != GetLastWriteTime(comparedFile))
								File.Copy(comparedFile.File, comparedFile.OriginalFilePath, true);
							// Temporary copies are deleted, and their directory too once it is
							// empty.
							if (PathHelper.IsInTempDirectory(comparedFile.File))
							{
								File.Delete(comparedFile.File);
								string dir = Path.GetDirectoryName(comparedFile.File);
								if (PathHelper.IsEmptyDirectory(dir))
									Directory.Delete(dir);
							}
						}
					}
				}
				// The file the comparison names as its result receives the accepted file.
				ComparedFile resultFile = _compareControl.GetComparedFile(ComparedItemType.ResultFile);
				// The copy is skipped when the chosen file already is the result file.
				if (fileToMerge != null && resultFile != null && !PathHelper.PathsAreEqual(fileToMerge.File, resultFile.File))
					File.Copy(fileToMerge.File, resultFile.File, true);
				// Receives null when no file was accepted, changed or chosen.
				ComparedArgs.OnCloseCompare(fileToMerge);
			}

			/// <summary>
			/// Returns the comparable files, in compared-argument order, for the choice dialog.
			/// </summary>
			private List<ComparedFile> GetComparedFiles()
			{
				List<ComparedFile> comparedFiles = new List<ComparedFile>();
				foreach (ComparedFile comparedFile in ComparedArgs.ToArray())
					if (IsComparedFileEditable(comparedFile))
						comparedFiles.Add(comparedFile);
				return comparedFiles;
			}

			/// <summary>
			/// Runs from the constructor, so the baseline is the write time when the compare
			/// control was built.
			/// </summary>
			private void Initialize()
			{
				if (HasComparableFiles())
				{
					foreach (ComparedFile comparedFile in ComparedArgs.ToArray())
						if (IsComparedFileEditable(comparedFile))
							_comparedFilesLastWriteTimeMap.Add(comparedFile.Type, GetLastWriteTime(comparedFile));
				}
			}

			/// <summary>
			/// Only None and NotDefined count as not editable.
			/// </summary>
			private bool IsComparedFileEditable(ComparedFile comparedFile)
			{
				return comparedFile.Type != ComparedItemType.None &&
					   comparedFile.Type != ComparedItemType.NotDefined;
			}

			/// <summary>
			/// Delegates to FileUtils.GetFileLastWriteTime on the file path.
			/// </summary>
			private static DateTime GetLastWriteTime(ComparedFile comparedFile)
			{
				return FileUtils.GetFileLastWriteTime(comparedFile.File);
			}

			#endregion
		}

		#endregion

		#region StructureCompareResult sub-class

		/// <summary>
		/// Extends a completed comparison with the two code element trees and their element map, so
		/// OnCompareCompleted and NavigatorController.Refresh can read the structure of the
		/// comparison.
		/// </summary>
		internal sealed class StructureCompareResult : TextCompareControl.CompareCompletedResult
		{
			#region Fields

			private readonly CodeElement _sourceCodeElement;
			private readonly CodeElement _targetCodeElement;
			private readonly CodeElementMap _codeElementMap;

			#endregion

			#region Constructors

			public StructureCompareResult(IComparedBlocks sourceResults, IComparedBlocks targetResults, IComparedBlocks sourceMoveResults, IComparedBlocks targetMoveResults, CodeElement sourceCodeElement, CodeElement targetCodeElement, CodeElementMap codeElementMap)
				: base(sourceResults, targetResults, sourceMoveResults, targetMoveResults)
			{
				_sourceCodeElement = sourceCodeElement;
				_targetCodeElement = targetCodeElement;
				_codeElementMap = codeElementMap;
			}

			#endregion

			#region Methods

			public CodeElement GetSourceElement()
			{
				return _sourceCodeElement;
			}

			public CodeElement GetTargetElement()
			{
				return _targetCodeElement;
			}

			public CodeElementMap GetElementMap()
			{
				return _codeElementMap;
			}

			#endregion
		}

		#endregion

		#region NavigatorController sub-class

		/// <summary>
		/// Owns the structure navigator and rebuilds its tree after each completed comparison,
		/// after difference explorer option changes and once after the control's handle is created;
		/// Dispose stops a running build and releases the navigation control.
		/// </summary>
		private sealed class NavigatorController : IDisposable
		{
			#region Fields

			private readonly FileCompareControl _compareControl;
			/// <summary>
			/// Created once in the constructor and returned by GetNavigator.
			/// </summary>
			private StructureNavigator _structureNavigator;
			/// <summary>
			/// The background build thread; a new Rebuild aborts it, and UpdateTree clears it.
			/// </summary>
			private Thread _thread;
			#endregion

			#region Construction

			public NavigatorController(FileCompareControl compareControl)
			{
				_compareControl = compareControl;
				_structureNavigator = new StructureNavigator(compareControl.ServiceProvider);
				// Every completed comparison triggers a tree refresh.
				compareControl.ComparerManager.CompareCompleted += delegate
				                                                   	{
				                                                   		Refresh();
				                                                   	};

				// Clicking a node jumps the matching pane to the element's line, through
				// NodeAction.
				StructureNavigationControl.RaiseNodeAction += NodeAction;
				DifferenceExplorerOptionsService.OptionsChanged += DifferenceExplorerOptionsService_OptionsChanged;
				// The control compared once before this controller was made: that tree is built once the
				// control has a window, so it is shown on the control's thread.
				compareControl.HandleCreated += delegate { compareControl.BeginInvoke(new MethodInvoker(Refresh)); };
			}

			#endregion

			#region Methods

			public StructureNavigator GetNavigator()
			{
				return _structureNavigator;
			}

			private StructureNavigationControl StructureNavigationControl
			{
				get { return GetNavigator().Control as StructureNavigationControl; }
			}

			/// <summary>
			/// Walks the target children of newCodesInfo, pairing each child with its mapped
			/// element and the old pair's child at the same index. Mapped children become nodes and
			/// are removed from the working collections; the rest are added afterwards as one-sided
			/// items. For example, with children [A, B, C] where only A and C are mapped, A is
			/// removed, B stays, C is removed, and B is added as RightOnly.
			/// </summary>
			private void BuildCodesTree(NavigateItem parent, ElementPair newCodesInfo, ElementPair oldCodesInfo, ref bool isReordered, ref bool childrenChanged)
			{
				for (int i = 0; i < newCodesInfo.GetCodeCollection().Count; i++)
				{
					ElementPair nextCodesInfo = newCodesInfo.GetNextCodesInfo(i);
					ElementPair nextOldCodesInfo = null;
					if (oldCodesInfo != null && oldCodesInfo.GetCodeCollection().Count > 0)
						nextOldCodesInfo = oldCodesInfo.GetNextCodesInfo(i);

					if (nextCodesInfo.GetRightCode() != null || (nextOldCodesInfo != null && nextOldCodesInfo.GetRightCode() != null))
					{
						if (!ShouldNodeBeIgnored(nextCodesInfo.GetLeftCode()))
						{
							NavigateItem childItem = CreateNavigateItem(nextCodesInfo, nextOldCodesInfo);
							childItem.OrderNumber = GetCodeItemIndex(nextCodesInfo.GetLeftCode());
							bool childIsReordered = false;
							BuildCodesTree(childItem, nextCodesInfo, nextOldCodesInfo, ref childIsReordered, ref childrenChanged);
							// An identical node is shown as Modified when any of its children is
							// not identical.
							if (childItem.State == ComparisonState.Identical)
								childItem.State = GetNavigateItemState(childItem);
							// A moved or reordered child marks the parent as reordered.
							if (childItem.IsMoved || childIsReordered)
								isReordered = true;
							// With identical members hidden, a node is dropped only when
							// identical, unmoved and not reordered; childrenChanged records that
							// something was left out.
							if (DifferenceExplorerOptionsService.HideIdenticalMembers)
							{
								if (childItem.State != ComparisonState.Identical || childIsReordered || childItem.IsMoved)
									parent.Children.Add(childItem);
								else
									childrenChanged = true;
							}
							else
								parent.Children.Add(childItem);
						}
						// remove took collections items
						newCodesInfo.GetCodeCollection().Remove(nextCodesInfo.GetLeftCode());
						// The mapped element is removed from the right-side working list as well,
						// so it is not added again as LeftOnly below.
						newCodesInfo.GetRightCodeCollection().Remove(nextCodesInfo.GetRightCode());
						if (oldCodesInfo != null && nextOldCodesInfo != null)
						{
							oldCodesInfo.GetCodeCollection().Remove(nextOldCodesInfo.GetLeftCode());
							oldCodesInfo.GetRightCodeCollection().Remove(nextOldCodesInfo.GetRightCode());
						}

						// Steps the index back because the current child was removed and the next
						// one slid into its place.
						i--;
					}
				}

				// The pair's left code is the comparison's target (the second pane), its right code the source.
				foreach (CodeElement element in newCodesInfo.GetCodeCollection())
					AddRemainingItemsToTree(parent, element, ComparisonState.RightOnly, oldCodesInfo != null, UnitIndex.Right, newCodesInfo.GetLeftCode().Children);
				foreach (CodeElement element in newCodesInfo.GetRightCodeCollection())
					AddRemainingItemsToTree(parent, element, ComparisonState.LeftOnly, false, UnitIndex.Left, newCodesInfo.GetRightCode().Children);
				// In a three-way view, unmatched children of the old pair's right code are shown
				// as RightOnly in the Base pane.
				if (oldCodesInfo != null)
				{
					foreach (CodeElement element in oldCodesInfo.GetRightCodeCollection())
						AddRemainingItemsToTree(parent, element, ComparisonState.RightOnly, false, UnitIndex.Base, oldCodesInfo.GetRightCode().Children);
				}
			}

			/// <summary>
			/// In a three-way view the node state merges both sides. An identical side takes the
			/// other side's state, not merged. Two non-identical sides are merged, keeping the
			/// state when equal and giving Modified when they differ; for example, Identical and
			/// Modified give Modified, not merged.
			/// </summary>
			private NavigateItem CreateNavigateItem(ElementPair codesInfo, ElementPair oldCodesInfo)
			{
				NavigateItem navigateItem = CreateNavigateItem(codesInfo.GetLeftCode());
				navigateItem.OrdinalUnitIndex = UnitIndex.Right;
				if (oldCodesInfo != null)
				{
					ComparisonState leftType = codesInfo.GetLeftCode().ComparisonState;
					ComparisonState rightType = oldCodesInfo.GetLeftCode().ComparisonState;
					ComparisonState type = ComparisonState.Unknown;
					bool isMerged = false;
					if (leftType == ComparisonState.Identical)
						type = rightType;
					else if (rightType == ComparisonState.Identical)
						type = leftType;
					else
					{
						isMerged = true;
						if (leftType == rightType)
							type = leftType;
						else
							type = ComparisonState.Modified;
					}
					navigateItem.State = type;
					navigateItem.IsMerged = isMerged;
				}
				// A rename on either side, which ContentsChanged detects by differing names,
				// appends the contents-changed text to the node.
				if (codesInfo.ContentsChanged() || oldCodesInfo != null && oldCodesInfo.ContentsChanged())
					navigateItem.Text += Properties.Resources.ElementContentsChanged;
				return navigateItem;
			}

			/// <summary>
			/// Builds a node from one element. OrderNumber starts at int.MaxValue, and
			/// OrdinalUnitIndex starts at None so NodeAction refuses it until a caller sets a pane.
			/// </summary>
			private NavigateItem CreateNavigateItem(CodeElement element)
			{
				if (element == null)
					throw new ArgumentNullException("element");
				NavigateItem item = new NavigateItem();
				item.SetTreeItemInfo(element);
				item.IconIndex = CodeIcons.GetIconIndex(element);
				item.IsMoved = element.IsMoved;
				item.Text = element.Description.DisplayName;
				item.StartLine = element.Scope.StartLine;
				item.OrderNumber = GetCodeItemIndex(null);
				item.State = element.ComparisonState;
				item.OrdinalUnitIndex = UnitIndex.None;
				return item;
			}

			/// <summary>
			/// Returns while the comparer manager reports comparisons. Takes the first three
			/// visible units in chain order; the result for the first two must be a
			/// StructureCompareResult, while the third against the second is optional and gives the
			/// old pair for a three-way tree.
			/// </summary>
			public void Refresh()
			{
				if (_compareControl.ComparerManager.HasComparisons)
					return;
				CompareUnit baseUnit = _compareControl.UnitsContainer[_compareControl.UnitsMapping.FirstVisibleUnitIndex];
				CompareUnit leftUnit = _compareControl.UnitsMapping.GetNextUnit(baseUnit);
				CompareUnit rightUnit = _compareControl.UnitsMapping.GetNextUnit(leftUnit);
				StructureCompareResult leftInfo = _compareControl.ComparerManager.GetCurrentCompareCompletedResult(baseUnit, leftUnit) as StructureCompareResult;
				if (leftInfo == null)
					return;
				StructureCompareResult rightInfo = _compareControl.ComparerManager.GetCurrentCompareCompletedResult(rightUnit, leftUnit) as StructureCompareResult;
				ElementPair newCodesInfo = new ElementPair(leftInfo.GetTargetElement(), leftInfo.GetSourceElement(), leftInfo.GetElementMap());
				ElementPair oldCodesInfo;
				if (rightInfo != null)
					oldCodesInfo = new ElementPair(rightInfo.GetTargetElement(), rightInfo.GetSourceElement(), rightInfo.GetElementMap());
				else
					oldCodesInfo = null;
				Rebuild(newCodesInfo, oldCodesInfo);
			}

			/// <summary>
			/// Aborts any previous build, then builds on a lowest-priority STA background thread
			/// only when both pairs are initialized; otherwise the tree is cleared at once on the
			/// calling thread.
			/// </summary>
			private void Rebuild(ElementPair newCodesInfo, ElementPair oldCodesInfo)
			{
				// Runs on the worker thread; the finished tree reaches the control through
				// TryToUpdateTree.
				ThreadStart threadStart = delegate
				{
					NavigateItem parent = CreateNavigateItem(newCodesInfo, oldCodesInfo);
					bool isReordered = false;
					bool childrenChanged = false;
					BuildCodesTree(parent, newCodesInfo, oldCodesInfo, ref isReordered, ref childrenChanged);
					if (DifferenceExplorerOptionsService.SortByTypeAndAlphabetical)
						SortTreeItems(parent);
					TryToUpdateTree(parent, childrenChanged);
				};

				if (_thread != null)
				{
					_thread.Abort();
					_thread = null;
				}
				if (newCodesInfo != null && newCodesInfo.IsInitialized())
				{
					if (oldCodesInfo == null || (oldCodesInfo != null && oldCodesInfo.IsInitialized()))
					{
						_thread = new Thread(threadStart);
						_thread.SetApartmentState(ApartmentState.STA);
						_thread.IsBackground = true;
						_thread.Priority = ThreadPriority.Lowest;
						_thread.Name = "StructureNavigator.BuildCondeTreeThread";
						_thread.Start();
					}
					else
						UpdateTree(null, false);
				}
				else
					UpdateTree(null, false);
			}

			/// <summary>
			/// Passes the update through SafeInvoker with the compare control instead of touching
			/// the tree control from the worker thread directly.
			/// </summary>
			private void TryToUpdateTree(NavigateItem item, bool childrenChanged)
			{
				SafeInvoker.Invoke(_compareControl, delegate
														{
															UpdateTree(item, childrenChanged);
														});
			}

			/// <summary>
			/// Clearing _thread afterwards marks that no build is pending.
			/// </summary>
			private void UpdateTree(NavigateItem item, bool childrenChanged)
			{
				StructureNavigationControl.UpdateTree(item, childrenChanged);
				_thread = null;
			}

			/// <summary>
			/// Import elements are never shown in the tree.
			/// </summary>
			private bool ShouldNodeBeIgnored(CodeElement treeItemInfo)
			{
				return treeItemInfo.Description.Type == ElementType.Import;
			}

			/// <summary>
			/// Adds the element and all its descendants with the same state, pane and merge flag,
			/// skipping imports at every level.
			/// </summary>
			private void AddRemainingItemsToTree(NavigateItem item, CodeElement x, ComparisonState type, bool isInThreeWay, UnitIndex index, IList<CodeElement> siblings)
			{
				if (ShouldNodeBeIgnored(x))
					return;

				NavigateItem navigateItem = CreateNavigateItem(x);
				navigateItem.OrdinalUnitIndex = index;
				navigateItem.OrderNumber = GetCodeItemIndex(x);
				navigateItem.State = type;
				navigateItem.IsMerged = isInThreeWay;
				foreach (CodeElement childItem in x.Children)
					AddRemainingItemsToTree(navigateItem, childItem, type, isInThreeWay, index, x.Children);
				item.Children.Add(navigateItem);
			}

			/// <summary>
			/// Returns Modified as soon as one child differs; otherwise the node keeps its own
			/// state.
			/// </summary>
			private ComparisonState GetNavigateItemState(NavigateItem item)
			{
				foreach (NavigateItem childItem in item.Children)
				{
					if (childItem.State != ComparisonState.Identical)
						return ComparisonState.Modified;
				}
				return item.State;
			}

			/// <summary>
			/// Sorts every level with NavigateItemComparer, depth first.
			/// </summary>
			private void SortTreeItems(NavigateItem item)
			{
				item.Children.Sort(new NavigateItemComparer());
				foreach (NavigateItem child in item.Children)
					SortTreeItems(child);
			}

			/// <summary>
			/// A missing element gives int.MaxValue; otherwise the element's own Index.
			/// </summary>
			private int GetCodeItemIndex(CodeElement element)
			{
				if (element == null)
					return int.MaxValue;
				return element.Index;
			}

			/// <summary>
			/// Jumps the pane mapped from the node's OrdinalUnitIndex to StartLine; a negative line
			/// does nothing.
			/// </summary>
			private void NodeAction(NavigateItem item)
			{
				if (item.OrdinalUnitIndex == UnitIndex.None)
					throw new InvalidOperationException("Cannot go to navigate item index");
				CompareUnit unit = _compareControl.UnitsMapping.GetUnitByOrdinaryIndex(item.OrdinalUnitIndex);
				if (item.StartLine >= 0)
					_compareControl.GoTo(unit, item.StartLine, true);
			}

			private void DifferenceExplorerOptionsService_OptionsChanged(object sender, EventArgs e)
			{
				Refresh();
			}

			#endregion

			#region IDisposable Members

			/// <summary>
			/// Detaches option events, stops a running build thread, then unhooks and disposes the
			/// navigation control.
			/// </summary>
			public void Dispose()
			{
				DifferenceExplorerOptionsService.OptionsChanged -= DifferenceExplorerOptionsService_OptionsChanged;
				if (_thread != null)
				{
					_thread.Abort();
					_thread = null;
				}

				if (StructureNavigationControl != null)
				{
					StructureNavigationControl.RaiseNodeAction -= NodeAction;
					StructureNavigationControl.Dispose();
				}
			}

			#endregion

			#region Nested Classes

			#region ElementPair sub-class

			/// <summary>
			/// Pairs an element with its mapped counterpart and keeps lazily made copies of both
			/// child lists, so BuildCodesTree can remove matched children without changing the
			/// elements' own Children.
			/// </summary>
			internal sealed class ElementPair
			{
				#region Fields

				private readonly CodeElement sourceElement;
				private readonly CodeElement targetElement;
				private readonly CodeElementMap elementMap;
				private List<CodeElement> sourceChildren;
				private List<CodeElement> targetChildren;

				#endregion

				#region Construction

				public ElementPair(CodeElement left, CodeElement right, CodeElementMap map)
				{
					sourceElement = left;
					targetElement = right;
					elementMap = map;
				}

				#endregion

				#region Methods

				public CodeElement GetLeftCode()
				{
					return sourceElement;
				}

				public CodeElement GetRightCode()
				{
					return targetElement;
				}

				public CodeElementMap GetConformityMap()
				{
					return elementMap;
				}

				/// <summary>
				/// Copies the left element's children on first use; a missing element gives an
				/// empty list.
				/// </summary>
				public List<CodeElement> GetCodeCollection()
				{
					if (sourceChildren == null)
					{
						if (GetLeftCode() != null)
							sourceChildren = new List<CodeElement>(GetLeftCode().Children);
						else
							sourceChildren = new List<CodeElement>();
					}
					return sourceChildren;
				}

				/// <summary>
				/// Same lazy copy for the right element's children.
				/// </summary>
				public List<CodeElement> GetRightCodeCollection()
				{
					if (targetChildren == null)
					{
						if (GetRightCode() != null)
							targetChildren = new List<CodeElement>(GetRightCode().Children);
						else
							targetChildren = new List<CodeElement>();
					}
					return targetChildren;
				}

				/// <summary>
				/// True only when both elements exist and their Description.Name values differ.
				/// </summary>
				public bool ContentsChanged()
				{
					return GetLeftCode() != null && GetRightCode() != null && GetLeftCode().Description.Name != GetRightCode().Description.Name;
				}

				/// <summary>
				/// Pairs the working child at index with the element the map gives for it, sharing
				/// the same map.
				/// </summary>
				public ElementPair GetNextCodesInfo(int index)
				{
					if (index < 0 || index >= GetCodeCollection().Count)
						throw new ArgumentOutOfRangeException("Invalid index");
					return new ElementPair(GetCodeCollection()[index], GetConformityMap().GetMappedElement(GetCodeCollection()[index], false), GetConformityMap());
				}

				/// <summary>
				/// A pair needs both elements and a map before a tree can be built from it.
				/// </summary>
				public bool IsInitialized()
				{
					return GetLeftCode() != null && GetRightCode() != null && GetConformityMap() != null;
				}

				#endregion
			}

			#endregion

			#endregion
		}

		#endregion

		#region CodeComparer sub-class

		/// <summary>
		/// Adds structure to text comparison: OnPrepareCompare picks lexers and parsers for both
		/// units, and CompareWorker builds and links code trees and runs the engine over them. The
		/// resulting trees and map stay in fields until CreateCompareCompletedResult wraps them in
		/// a StructureCompareResult.
		/// </summary>
		protected class CodeComparer : TextCompareControl.TextComparer
		{
			#region Fields

			private readonly FileCompareControl _compareControl;

			private StructureParserProvider _parserProvider;
			private ILexicalParser _leftLexicalParser;
			private ILexicalParser _rightLexicalParser;
			private IStructureParser _leftParser;
			private IStructureParser _rightParser;
			private CodeElement _leftCodeElement;
			private CodeElement _rightCodeElement;
			private CodeElementMap _codeElementMap;
			private List<ConflictBlock> _sourceConflicts;
			private List<ConflictBlock> _targetConflicts;
			/// <summary>
			/// Set through StructureCompareThreshold and passed to ElementLinker when linking
			/// trees.
			/// </summary>
			private int _compareWeight;
			#endregion

			#region Construction

			public CodeComparer(FileCompareControl compareControl)
				: base(compareControl)
			{
				_compareControl = compareControl;
			}

			#endregion

			#region Properties

			public int StructureCompareThreshold
			{
				get { return _compareWeight; }
				set { _compareWeight = value; }
			}

			/// <summary>
			/// Created on first use from the owning control.
			/// </summary>
			private StructureParserProvider ParserProvider
			{
				get
				{
					if (_parserProvider == null)
						_parserProvider = new StructureParserProvider(_compareControl);
					return _parserProvider;
				}
			}

			#endregion

			#region Methods

			#region Override Methods

			/// <summary>
			/// The default structure is one root element per side spanning all lines, mapped to
			/// each other and linked in both directions. For example, 120 and 130 lines give scopes
			/// (0, 120) and (0, 130).
			/// </summary>
			protected override void SetDefaultResults(int sourceLineCount, int targetLineCount)
			{
				base.SetDefaultResults(sourceLineCount, targetLineCount);
				BlockScope sourceScope = new BlockScope(0, sourceLineCount);
				BlockScope targetScope = new BlockScope(0, targetLineCount);
				_leftCodeElement = new CodeElement(null, new RootDescription(string.Empty), sourceScope);
				_rightCodeElement = new CodeElement(null, new RootDescription(string.Empty), targetScope);
				var elementMap = new Dictionary<CodeElement, CodeElement>();
				elementMap.Add(_leftCodeElement, _rightCodeElement);
				_codeElementMap = new CodeElementMap(elementMap);
				_leftCodeElement.GetScopeLinkInfo().Add(new StructureResult(sourceScope, targetScope));
				_rightCodeElement.GetScopeLinkInfo().Add(new StructureResult(targetScope, sourceScope));
			}

			/// <summary>
			/// Wraps whatever trees and map the last CompareWorker or SetDefaultResults stored.
			/// </summary>
			protected override TextCompareControl.CompareCompletedResult CreateCompareCompletedResult(IComparedBlocks sourceResults, IComparedBlocks targetResults, IComparedBlocks sourceMoveResults, IComparedBlocks targetMoveResults)
			{
				return new StructureCompareResult(sourceResults, targetResults, sourceMoveResults, targetMoveResults, _leftCodeElement, _rightCodeElement, _codeElementMap);
			}

			/// <summary>
			/// Language lexers are used only when both units have the same parser type; otherwise
			/// both sides fall back to plain text lexers. Conflict blocks and structure parsers are
			/// captured for the coming CompareWorker.
			/// </summary>
			protected override void OnPrepareCompare(CompareUnit sourceUnit, CompareUnit targetUnit)
			{
				base.OnPrepareCompare(sourceUnit, targetUnit);
				FileCompareUnit leftUnit = sourceUnit as FileCompareUnit;
				FileCompareUnit rightUnit = targetUnit as FileCompareUnit;
				CodeParserEnum type = _compareControl.LanguageObtainService.GetLanguageParserType(leftUnit);
				CodeParserEnum otherType = _compareControl.LanguageObtainService.GetLanguageParserType(rightUnit);
				if (type == otherType)
				{
					_leftLexicalParser = new CodeCompareLexicalParser(_compareControl, leftUnit);
					_rightLexicalParser = new CodeCompareLexicalParser(_compareControl, rightUnit);
				}
				else
				{
					_leftLexicalParser = new TextLexicalParser();
					_rightLexicalParser = new TextLexicalParser();
				}
				_sourceConflicts = new List<ConflictBlock>(leftUnit.ExtractConflictBlocks(false));
				_targetConflicts = new List<ConflictBlock>(rightUnit.ExtractConflictBlocks(false));
				_leftParser = ParserProvider.GetParser(_sourceText, leftUnit);
				_rightParser = ParserProvider.GetParser(_targetText, rightUnit);
			}

			/// <summary>
			/// Drops the parsers and conflict lists, but keeps the trees and map for the result.
			/// </summary>
			protected override void OnReleaseCompare()
			{
				base.OnReleaseCompare();
				_leftParser = null;
				_rightParser = null;
				_sourceConflicts = null;
				_targetConflicts = null;
			}

			/// <summary>
			/// Without an ITextCompareEngineEx engine the base line comparison runs instead.
			/// Otherwise trees are linked first, because move detection, the transform into
			/// per-structure results and the moved-block comparison all read the map; the engine
			/// then compares within those results before they are flattened.
			/// </summary>
			protected override void CompareWorker(string sourceText, string targetText, out IComparedBlocks newSourceResults, out IComparedBlocks newTargetResults, out IComparedBlocks newSourceScopeLinks, out IComparedBlocks newTargetScopeLinks)
			{
				var engine = _compareControl.Engine as ITextCompareEngineEx;
				if (engine == null)
				{
					base.CompareWorker(sourceText, targetText, out newSourceResults, out newTargetResults, out newSourceScopeLinks, out newTargetScopeLinks);
					return;
				}
				string[] firstLines = StringSplitHelper.GetLines(sourceText);
				string[] secondLines = StringSplitHelper.GetLines(targetText);
				var leftCodeElement = _leftParser.GetCodeTree();
				var rightCodeElement = _rightParser.GetCodeTree();
				var elementLinker = new ElementLinker(StructureCompareThreshold);
				var codeElementMap = elementLinker.Link(leftCodeElement, rightCodeElement);
				MovedBlockDetector.DetectMoves(leftCodeElement, codeElementMap);
				List<StructureResult> results = CodeElementTransformer.Transform(leftCodeElement, rightCodeElement, firstLines, secondLines, codeElementMap);
				MovedBlockDetector.CompareMovedBlocks(leftCodeElement, codeElementMap, out newSourceScopeLinks, out newTargetScopeLinks);
				var sourceInfo = new CompareTextInfo(sourceText, _leftLexicalParser, _sourceConflicts);
				var targetInfo = new CompareTextInfo(targetText, _rightLexicalParser, _targetConflicts);
				engine.CompareTexts(sourceInfo, targetInfo, results);
				// Both trees get their element states assigned after the engine has filled the
				// results.
				ElementStateAssigner.AssignState(leftCodeElement, ComparisonState.Unknown);
				ElementStateAssigner.AssignState(rightCodeElement, ComparisonState.Unknown);
				ITextCompareResults flatResults = ConvertResultsToFlatForm(results);
				ConvertResults(flatResults, out newSourceResults, out newTargetResults);
				// Replacing the fields last means CreateCompareCompletedResult reports this
				// comparison's trees and map.
				_leftCodeElement = leftCodeElement;
				_rightCodeElement = rightCodeElement;
				_codeElementMap = codeElementMap;
			}

			#endregion

			#endregion
		}

		#endregion

		#endregion

		#endregion
	}
}
