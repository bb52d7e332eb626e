using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Devart.CodeCompare;
using Devart.Common;
using Devart.Common.IoC;
using Devart.Shell.Compare;
using Devart.Shell.Compare.TreeViewEx;

namespace Devart.FolderCompare
{
	/// <summary>
	/// The folder comparison screen: a path box and a result tree for each side. It runs
	/// FolderComparisonEngine on the two folders in the background and shows the result in both
	/// trees, which expand, scroll and select together; the actions work on it through the
	/// members below, Controller (file operations) and CompareResultTreeView (tree operations).
	/// </summary>
	public class FolderCompareControl : UserControl, IStatusProvider
	{
		#region Fields

		private readonly IocServiceProvider _serviceProvider;
		private readonly FolderCompareOptions _options;
		private readonly LogManager _logManager;
		private readonly InlineEditBoxService _inlineEditBoxService = new InlineEditBoxService();
		private readonly SearchService _searchService;
		private readonly FolderCompareController _controller;
		private readonly CompareResultTreeView _compareResultTreeView;
		private readonly FolderItemSource _sourceItemSource;
		private readonly FolderItemSource _targetItemSource;
		private readonly FCTreeListView _sourceTree;
		private readonly FCTreeListView _targetTree;
		private readonly TextBox _sourcePathBox;
		private readonly TextBox _targetPathBox;
		private readonly Label _warningLabel;

		private string _sourceFolder = string.Empty;
		private string _targetFolder = string.Empty;
		private IFileSystemOperations _sourceFileSystem;
		private IFileSystemOperations _targetFileSystem;
		private FolderComparisonEngine _engine;
		private FolderComparerResult _compareResult;
		private bool _isBusy;
		private bool _isSourcePanelActive = true;
		private int _comparisonNumber;
		private string _shownFolders;
		private IFileComparer _fileComparer;
		private readonly SynchronizationContext _uiContext;
		private readonly Thread _uiThread;

		#endregion

		public event EventHandler DocumentNameChanged;

		/// <summary>
		/// Raised when a comparison starts or ends.
		/// </summary>
		public event EventHandler StatusChanged;

		/// <summary>The host should refresh its command states (a comparison started or ended).</summary>
		public event EventHandler RequestUpdateUI;

		#region Constructor

		public FolderCompareControl(IocServiceProvider serviceProvider, ComparedArgs comparedArgs)
		{
			_serviceProvider = serviceProvider;
			// The comparison ends on a worker thread; its result is shown on this (the UI) thread.
			_uiThread = Thread.CurrentThread;
			_uiContext = new WindowsFormsSynchronizationContext();
			_options = GlobalServices.OptionsStorage.GetOptions<FolderCompareOptions>();
			_logManager = new LogManager(serviceProvider);
			_searchService = new SearchService(this);
			_controller = new FolderCompareController(this);
			_compareResultTreeView = new CompareResultTreeView(this);
			_sourceItemSource = new FolderItemSource(this, true);
			_targetItemSource = new FolderItemSource(this, false);

			// The trees, the actions and the file-system providers find this control and the log
			// through the document's provider, so both are registered before any of them is made.
			serviceProvider.AddService(typeof(FolderCompareControl), this);
			serviceProvider.AddService(typeof(ILogService), _logManager);
			serviceProvider.AddService(typeof(IStatusProvider), this);
			DiffLogProviders.SetServiceProvider(serviceProvider);
			if (serviceProvider.CanResolve(typeof(ColorProvider)))
			{
				ColorProvider colorProvider = serviceProvider.Resolve<ColorProvider>();
				FolderComparePalette.Instance.UpdateColors(colorProvider);
				colorProvider.Changed += ColorProvider_Changed;
			}

			_sourcePathBox = CreatePathBox(true);
			_targetPathBox = CreatePathBox(false);
			_sourceTree = CreateTree(true);
			_targetTree = CreateTree(false);
			_warningLabel = new Label { Dock = DockStyle.Top, AutoSize = false, Height = 22, Visible = false, TextAlign = ContentAlignment.MiddleLeft, BackColor = SystemColors.Info, ForeColor = SystemColors.InfoText };

			SplitContainer split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Vertical };
			split.Panel1.Controls.Add(_sourceTree);
			split.Panel1.Controls.Add(_sourcePathBox);
			split.Panel2.Controls.Add(_targetTree);
			split.Panel2.Controls.Add(_targetPathBox);
			split.SizeChanged += (sender, e) => split.SplitterDistance = Math.Max(0, (split.Width - split.SplitterWidth) / 2);
			Controls.Add(split);
			Controls.Add(_warningLabel);

			_options.OptionChanged += Options_OptionChanged;

			if (comparedArgs != null)
			{
				_sourceFolder = comparedArgs.SourceComparedFolder.Path ?? string.Empty;
				_targetFolder = comparedArgs.TargetComparedFolder.Path ?? string.Empty;
			}
			_sourcePathBox.Text = _sourceFolder;
			_targetPathBox.Text = _targetFolder;
			StartComparison();
		}

		private void ColorProvider_Changed(object sender, EventArgs e)
		{
			FolderComparePalette.Instance.UpdateColors((ColorProvider)sender);
		}

		private TextBox CreatePathBox(bool isSource)
		{
			TextBox box = new TextBox { Dock = DockStyle.Top };
			box.KeyDown += (sender, e) =>
			{
				if (e.KeyCode == System.Windows.Forms.Keys.Return)
				{
					e.SuppressKeyPress = true;
					IoC_Actions.GetAction<BrowseAction>().Execute(isSource, box.Text);
				}
				else if (e.KeyCode == System.Windows.Forms.Keys.Escape)
				{
					e.SuppressKeyPress = true;
					QuitEditMode(isSource);
				}
			};
			return box;
		}

		private FCTreeListView CreateTree(bool isSource)
		{
			FCTreeListView tree = new FCTreeListView(_serviceProvider, isSource) { Dock = DockStyle.Fill };
			tree.Enter += (sender, e) => _isSourcePanelActive = isSource;
			tree.NodeExpandChanged += node => _compareResultTreeView.MirrorExpand(tree, node);
			tree.VScrollChanged += (sender, e) => _compareResultTreeView.MirrorScroll(tree);
			tree.SelectionChanged += (sender, e) => _compareResultTreeView.OnSelectionChanged(tree);
			return tree;
		}

		#endregion

		#region State

		public FolderCompareOptions Options
		{
			get { return _options; }
		}

		public string SourceFolder
		{
			get { return _sourceFolder; }
		}

		public string TargetFolder
		{
			get { return _targetFolder; }
		}

		/// <summary>
		/// Root of the last finished comparison; null before the first one ends.
		/// </summary>
		public FolderComparerResult CompareResult
		{
			get { return _compareResult; }
		}

		/// <summary>
		/// True while a comparison runs.
		/// </summary>
		public bool IsBusy
		{
			get { return _isBusy; }
		}

		public bool InProgress
		{
			get { return _isBusy; }
		}

		public string Status
		{
			get { return string.Empty; }
		}

		private void SetBusy(bool busy)
		{
			_isBusy = busy;
			if (StatusChanged != null)
			{
				StatusChanged(this, EventArgs.Empty);
			}
			if (RequestUpdateUI != null)
				RequestUpdateUI(this, EventArgs.Empty);
		}

		public bool ValidateCompareResult()
		{
			return _compareResult != null;
		}

		/// <summary>
		/// True when the left (source) tree is the one the user works in.
		/// </summary>
		public bool IsSourcePanelActive
		{
			get { return _isSourcePanelActive; }
		}

		/// <summary>
		/// True when the left (source) tree has the focus.
		/// </summary>
		public bool IsSourceTreeFocused
		{
			get { return _sourceTree.Focused; }
		}

		internal FCTreeListView ActiveTreeView
		{
			get { return _isSourcePanelActive ? _sourceTree : _targetTree; }
		}

		internal FCTreeListView SourceTree
		{
			get { return _sourceTree; }
		}

		internal FCTreeListView TargetTree
		{
			get { return _targetTree; }
		}

		public string DocumentName
		{
			get
			{
				return string.Format("{0} - {1}", GetFolderName(_sourceFolder), GetFolderName(_targetFolder));
			}
		}

		public SearchService SearchHelper
		{
			get { return _searchService; }
		}

		public FolderCompareController Controller
		{
			get { return _controller; }
		}

		public CompareResultTreeView CompareResultTreeView
		{
			get { return _compareResultTreeView; }
		}

		public FolderItemSource SourceItemSource
		{
			get { return _sourceItemSource; }
		}

		public FolderItemSource TargetItemSource
		{
			get { return _targetItemSource; }
		}

		/// <summary>
		/// Opens a pair of files in a file comparison.
		/// </summary>
		public IFileComparer FileComparer
		{
			get
			{
				if (_fileComparer == null)
				{
					_fileComparer = new StudioFileComparer();
				}
				return _fileComparer;
			}
			set { _fileComparer = value; }
		}

		public IActionService IoC_Actions
		{
			get { return _serviceProvider.Resolve<IActionService>(); }
		}

		/// <summary>
		/// Result of the focused row of the active tree.
		/// </summary>
		public FolderComparerResult SelectedNode
		{
			get
			{
				Node node = ActiveTreeView.FocusedNode;
				return node != null && node.Tag is ComparisonResultView ? ((ComparisonResultView)node.Tag).GetResult() : null;
			}
		}

		internal ILogService LogService
		{
			get { return _logManager; }
		}

		internal IMessageService MessageService
		{
			get { return _serviceProvider.TryResolve<IMessageService>(); }
		}

		internal FolderComparisonEngine Engine
		{
			get { return _engine; }
		}

		internal IFileSystemOperations GetSourceFileSystem()
		{
			return _sourceFileSystem;
		}

		internal IFileSystemOperations GetTargetFileSystem()
		{
			return _targetFileSystem;
		}

		internal IFileSystemOperations GetFileSystem(bool isSource)
		{
			return isSource ? _sourceFileSystem : _targetFileSystem;
		}

		internal List<ComparisonResultView> GetSourceNodes()
		{
			return GetSelectedItems(_sourceTree);
		}

		internal List<ComparisonResultView> GetTargetNodes()
		{
			return GetSelectedItems(_targetTree);
		}

		/// <summary>
		/// Selected rows of the active tree.
		/// </summary>
		internal List<ComparisonResultView> GetNodeDataInActiveSource()
		{
			return GetSelectedItems(ActiveTreeView);
		}

		private static List<ComparisonResultView> GetSelectedItems(FCTreeListView tree)
		{
			List<ComparisonResultView> items = new List<ComparisonResultView>();
			foreach (Node node in tree.NodesSelection)
			{
				ComparisonResultView view = node.Tag as ComparisonResultView;
				if (view != null)
				{
					items.Add(view);
				}
			}
			return items;
		}

		/// <summary>
		/// The control's own services (the inline edit box) first, then the component's.
		/// </summary>
		public new object GetService(Type service)
		{
			if (service == typeof(InlineEditBoxService))
			{
				return _inlineEditBoxService;
			}
			return base.GetService(service);
		}

		private static string GetFolderName(string folder)
		{
			if (string.IsNullOrEmpty(folder))
			{
				return string.Empty;
			}
			string trimmed = folder.TrimEnd('\\', '/');
			string name = Path.GetFileName(trimmed);
			return string.IsNullOrEmpty(name) ? folder : name;
		}

		#endregion

		#region Folders and paths

		/// <summary>
		/// Sets one side's folder and compares again; false when the path names no folder.
		/// </summary>
		public bool SetFolder(bool isSource, string path)
		{
			path = path ?? string.Empty;
			if (path.Length > 0 && !PathHelper.DirectoryExists(path))
			{
				ShowWarning(new FolderNotFoundWarning(), path);
				return false;
			}
			if (isSource)
			{
				_sourceFolder = path;
			}
			else
			{
				_targetFolder = path;
			}
			SetFolderCaption(isSource, path);
			StartComparison();
			return true;
		}

		public void SetFolderCaption(bool isSource, string path)
		{
			(isSource ? _sourcePathBox : _targetPathBox).Text = path;
		}

		public string GetEditPath(bool isSource)
		{
			return (isSource ? _sourcePathBox : _targetPathBox).Text;
		}

		public bool IsObjectFieldFocused(bool isSource)
		{
			return (isSource ? _sourcePathBox : _targetPathBox).Focused;
		}

		/// <summary>
		/// Drops what was typed in the path box and shows the folder in use again.
		/// </summary>
		public void QuitEditMode(bool isSource)
		{
			SetFolderCaption(isSource, isSource ? _sourceFolder : _targetFolder);
		}

		public void FocusToPath(bool isSource, bool selectAll)
		{
			TextBox box = isSource ? _sourcePathBox : _targetPathBox;
			box.Focus();
			if (selectAll)
			{
				box.SelectAll();
			}
		}

		/// <summary>
		/// Makes one tree the active one and gives it the focus.
		/// </summary>
		public void ActivateOneDirectoryReadOnlyMode(bool isSource)
		{
			SwitchActiveFolder(isSource);
			ActiveTreeView.Focus();
		}

		public void SwitchActiveFolder(bool isSource)
		{
			_isSourcePanelActive = isSource;
		}

		/// <summary>
		/// Asks for a folder for one side and opens it.
		/// </summary>
		public void UpdateFolders(bool isSource)
		{
			using (FolderBrowserDialog dialog = new FolderBrowserDialog())
			{
				dialog.SelectedPath = isSource ? _sourceFolder : _targetFolder;
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					IoC_Actions.GetAction<BrowseAction>().Execute(isSource, dialog.SelectedPath);
				}
			}
		}

		public void RestoreFocus()
		{
			ActiveTreeView.Focus();
		}

		/// <summary>
		/// Exchanges the two folders and compares again.
		/// </summary>
		internal void SwapFolders()
		{
			string source = _sourceFolder;
			_sourceFolder = _targetFolder;
			_targetFolder = source;
			SetFolderCaption(true, _sourceFolder);
			SetFolderCaption(false, _targetFolder);
			StartComparison();
		}

		private void ShowWarning(Warning warning, string path)
		{
			_warningLabel.Text = string.Format(warning.Text, path);
			_warningLabel.Visible = true;
		}

		#endregion

		#region Comparison

		/// <summary>
		/// Compares the two folders again in the background; a missing folder is reported and
		/// compared as an empty one. The trees show the result when the comparison ends.
		/// </summary>
		internal void StartComparison()
		{
			_warningLabel.Visible = false;
			foreach (string folder in new string[] { _sourceFolder, _targetFolder })
			{
				if (!string.IsNullOrEmpty(folder) && !PathHelper.DirectoryExists(folder))
				{
					ShowWarning(new FolderNotFoundWarning(), folder);
				}
			}
			OnDocumentNameChanged();

			SetBusy(true);
			int number = ++_comparisonNumber;
			_sourceFileSystem = DiffLogProviders.CreateFileSystemOperations(_sourceFolder);
			_targetFileSystem = DiffLogProviders.CreateFileSystemOperations(_targetFolder);
			_engine = new FolderComparisonEngine(this, DiffLogProviders.CreateTreeProvider(_sourceFolder), DiffLogProviders.CreateTreeProvider(_targetFolder),
				_sourceFileSystem, _targetFileSystem);
			_engine.AddCompareCompletedHandler((sender, e) => _uiContext.Post(state => ShowResult(e.Root, number), null));
			FolderComparisonEngine engine = _engine;
			ThreadPool.QueueUserWorkItem(state => engine.StartComparison());
		}

		/// <summary>
		/// Puts a finished comparison into both trees, keeping what was expanded; a result of an
		/// earlier, superseded comparison is dropped.
		/// </summary>
		private void ShowResult(FolderComparerResult result, int number)
		{
			if (IsDisposed || number != _comparisonNumber)
			{
				return;
			}
			// The open folders are kept only while the same two folders are compared again.
			bool sameFolders = _shownFolders == _sourceFolder + "|" + _targetFolder;
			_shownFolders = _sourceFolder + "|" + _targetFolder;
			FolderComparerResult oldResult = sameFolders ? _compareResult : null;
			_compareResult = result;
			_searchService.State.IsFirstSearch = true;
			_compareResultTreeView.Fill(oldResult, result);
			SetBusy(false);
		}

		internal void RefreshTrees()
		{
			if (_compareResult != null)
			{
				_compareResultTreeView.Fill(_compareResult, _compareResult);
			}
		}

		public void OnOperationFailed(Exception ex)
		{
			if (Thread.CurrentThread != _uiThread)
			{
				_uiContext.Post(state => OnOperationFailed(ex), null);
				return;
			}
			SetBusy(false);
			IOperationFailedProvider provider = _serviceProvider.TryResolve<IOperationFailedProvider>();
			if (provider != null)
			{
				provider.ShowError(ex.Message, ex);
			}
			else
			{
				_serviceProvider.Resolve<IMessageService>().ShowMessage(ex.Message, MessageBoxIcon.Error);
			}
		}

		private void Options_OptionChanged(object sender, CompareOptionsChangeEventArgs e)
		{
			if (e.Category == FolderCompareOptions.ComparisonCriticalCategory)
			{
				StartComparison();
			}
			else
			{
				_sourceTree.UpdateColumnsVisibility();
				_targetTree.UpdateColumnsVisibility();
				if (e.Category == FolderCompareOptions.VisualTreeCriticalCategory)
				{
					RefreshTrees();
				}
				_sourceTree.Invalidate();
				_targetTree.Invalidate();
			}
		}

		private void OnDocumentNameChanged()
		{
			if (DocumentNameChanged != null)
			{
				DocumentNameChanged(this, EventArgs.Empty);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_comparisonNumber++;
				_options.OptionChanged -= Options_OptionChanged;
				if (_serviceProvider.CanResolve(typeof(ColorProvider)))
				{
					_serviceProvider.Resolve<ColorProvider>().Changed -= ColorProvider_Changed;
				}
				if (_fileComparer != null)
				{
					_fileComparer.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion
	}
}
