using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.CodeCompare;
using Devart.Common;
using Devart.Common.IoC;
using Devart.Shell.Compare;
using Devart.Shell.TextEditor;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// Side-by-side comparison of texts: one pane per compared text, the differences of each pair
	/// of neighbouring panes coloured in both, links drawn between them, navigation from one
	/// difference to the next and block merging from one pane to the other.
	/// </summary>
	public abstract class TextCompareControl : UserControl, IServiceProvider, IStatusProvider
	{
		private readonly IocServiceProvider serviceProvider;
		private readonly ITextCompareEngine engine;
		private readonly UnitsContainer unitsContainer;
		private readonly UnitsMapping unitsMapping;
		private readonly Dictionary<UnitIndex, HostPanel> hostPanels = new Dictionary<UnitIndex, HostPanel>();
		private readonly List<LinkStrip> linkStrips = new List<LinkStrip>();
		private readonly Timer recompareTimer = new Timer();
		private readonly DiffPalette palette = DiffPalette.Default;
		private readonly ColorProvider colorProvider;
		private ActionService actionService;
		private TextCompareOptions options;
		private LayoutManager layoutManager;
		private ComparerManager comparerManager;
		private CompareUnit activeUnit;
		private IList<MergeBlock> mergeBlocks = new List<MergeBlock>();
		private string status = string.Empty;
		private bool showDifferences = true;
		private bool syncingScroll;
		private bool initialized;
		private bool unchangedRegionsCollapsed;

		protected TextCompareControl(IocServiceProvider serviceProvider, ITextCompareEngine engine, bool initialize)
		{
			this.serviceProvider = serviceProvider;
			this.engine = engine;
			// The changed, added and removed lines take the colours of the colour options.
			if (serviceProvider != null && serviceProvider.CanResolve(typeof(ColorProvider)))
			{
				this.colorProvider = serviceProvider.Resolve<ColorProvider>();
				this.palette.UpdateColors(this.colorProvider);
				this.colorProvider.Changed += ColorProvider_Changed;
			}
			this.unitsContainer = new UnitsContainer(this);
			this.unitsMapping = new UnitsMapping(this);
			this.recompareTimer.Interval = 400;
			this.recompareTimer.Tick += delegate
			{
				this.recompareTimer.Stop();
				RecompareTexts();
			};
			if (initialize)
				Initialize();
		}

		#region Events

		public event EventHandler ComparedUnitActivated;

		public event EventHandler StatusChanged;

		/// <summary>The host should refresh its command states: the comparison or its options changed.</summary>
		public event EventHandler RequestUpdateUI;

		/// <summary>An option of this comparison (not a global one) changed.</summary>
		public event EventHandler LocalOptionsChanged;

		#endregion

		#region Properties

		public IocServiceProvider ServiceProvider
		{
			get { return this.serviceProvider; }
		}

		public ITextCompareEngine Engine
		{
			get { return this.engine; }
		}

		public TextCompareOptions Options
		{
			get { return this.options; }
		}

		public IActionService ActionService
		{
			get { return this.actionService; }
		}

		public UnitsContainer UnitsContainer
		{
			get { return this.unitsContainer; }
		}

		public UnitsMapping UnitsMapping
		{
			get { return this.unitsMapping; }
		}

		public LayoutManager LayoutManager
		{
			get { return this.layoutManager; }
		}

		public ComparerManager ComparerManager
		{
			get { return this.comparerManager; }
		}

		public DiffPalette Palette
		{
			get { return this.palette; }
		}

		public SymbolComparisonType SymbolComparison
		{
			get { return this.options.SymbolComparison; }
			set { this.options.SymbolComparison = value; }
		}

		public CompareUnit ActiveUnit
		{
			get { return this.activeUnit; }
			set
			{
				if (this.activeUnit == value)
					return;
				this.activeUnit = value;
				EventHandler handler = this.ComparedUnitActivated;
				if (handler != null)
					handler(this, EventArgs.Empty);
				OnRequestUpdateUI();
			}
		}

		/// <summary>Whether the differences are drawn; a comparison that is not visible draws none.</summary>
		public bool ShowDifferences
		{
			get { return this.showDifferences; }
			set
			{
				this.showDifferences = value;
				Invalidate(true);
			}
		}

		/// <summary>Redraws the pane of an editor and the links between the panes.</summary>
		public void Invalidate(ITextEditor editor)
		{
			foreach (CompareUnit unit in this.unitsContainer)
				if (unit.Editor == editor && unit.HostPanel != null)
					unit.HostPanel.Invalidate(true);
			foreach (Control control in this.Controls)
				if (control is LinkStrip)
					control.Invalidate();
		}

		/// <summary>Gives the active pane's editor the focus.</summary>
		public void Activate()
		{
			if (this.activeUnit != null && this.activeUnit.Editor != null)
				this.activeUnit.Editor.Activate();
		}

		public string Status
		{
			get { return this.status; }
			set
			{
				this.status = value ?? string.Empty;
				EventHandler handler = this.StatusChanged;
				if (handler != null)
					handler(this, EventArgs.Empty);
			}
		}

		public bool InProgress
		{
			get { return this.comparerManager != null && this.comparerManager.HasComparisons; }
		}

		/// <summary>True when the text of any pane was changed and not saved.</summary>
		public bool IsModified
		{
			get
			{
				foreach (CompareUnit unit in this.unitsContainer)
					if (unit.Editor != null && unit.Editor.Modified)
						return true;
				return false;
			}
		}

		public virtual bool IsVsEditors
		{
			get { return false; }
		}

		/// <summary>Merge commands (accept file, conflicts) apply when more than two panes are shown.</summary>
		public virtual bool ShowMergeCommands
		{
			get { return this.layoutManager != null && this.unitsContainer.VisibleCount > 2; }
		}

		public virtual bool NoActivate
		{
			get { return false; }
		}

		/// <summary>Whether a slot has something to show; the first two always do.</summary>
		public virtual bool CanShowUnit(UnitIndex index)
		{
			return index == UnitIndex.Left || index == UnitIndex.Right || this.unitsContainer[index] != null;
		}

		protected virtual LayoutInfo InitializeLayoutInfo
		{
			get { return new LayoutInfo(UnitIndex.Left, UnitIndex.Right, UnitIndex.None, UnitIndex.None); }
		}

		#endregion

		#region Services

		public T GetService<T>() where T : class
		{
			return GetService(typeof(T)) as T;
		}

		public new object GetService(Type serviceType)
		{
			object service = this.serviceProvider.GetService(serviceType);
			if (service == null && GlobalServices.ServiceProvider != this.serviceProvider)
				service = GlobalServices.ServiceProvider.GetService(serviceType);
			return service;
		}

		object IServiceProvider.GetService(Type serviceType)
		{
			return GetService(serviceType);
		}

		/// <summary>Shows an error through the registered provider, or logs it.</summary>
		public void OnOperationFailed(Exception exception)
		{
			IOperationFailedProvider provider = GetService<IOperationFailedProvider>();
			if (provider != null)
				provider.ShowError(exception);
			else
				Tracer.WriteError(exception);
		}

		#endregion

		#region Initialization

		/// <summary>
		/// Registers services and actions, creates the options, the panes of the initial layout
		/// and their editors, and compares them.
		/// </summary>
		protected void Initialize()
		{
			if (this.initialized)
				return;
			this.initialized = true;
			this.actionService = new ActionService(this.serviceProvider);
			InitializeServices();
			RegisterActions();
			this.options = CreateOptions();
			this.options.OptionChanged += Options_OptionChanged;
			this.comparerManager = new ComparerManager(CreateTextComparer());
			bool shouldRecompare;
			SynchronizeEngineOptions(out shouldRecompare);
			this.layoutManager = new LayoutManager(InitializeLayoutInfo);
			// Slots not shown yet get their panes too, so a view mode can show them and a base
			// left out of the layout still takes part in the three-way comparison.
			IList<UnitIndex> shown = this.layoutManager.VisibleOrder;
			foreach (UnitIndex index in new UnitIndex[] { UnitIndex.Left, UnitIndex.Right, UnitIndex.Base, UnitIndex.Forth })
				if (shown.Contains(index) || CanShowUnit(index))
					this.unitsContainer.Add(index, CreateUnitInstance(index, GetHostPanel(index)));
			this.layoutManager.LayoutChanged += LayoutChanged;
			ArrangePanes();
			foreach (CompareUnit unit in this.unitsContainer)
				unit.CreateEditor();
			RecompareTexts();
			foreach (CompareUnit unit in this.unitsContainer)
				if (unit.InitialLine > 0)
					GoTo(unit, unit.InitialLine, false);
			this.ActiveUnit = GetDefaultActiveUnit();
			if (this.options.SmartCollapseAfterOpening)
				this.actionService.ExecuteAction<Devart.FileCompare.ToggleUnchangedRegionsAction>();
		}

		protected virtual void InitializeServices()
		{
			this.serviceProvider.Add(typeof(TextCompareControl), this);
			this.serviceProvider.Add(typeof(IActionService), this.actionService);
			this.serviceProvider.Add(typeof(IStatusProvider), this);
		}

		/// <summary>Registers the actions every text comparison has.</summary>
		protected virtual void RegisterActions()
		{
			Type[] types = new Type[]
			{
				typeof(Devart.FileCompare.NavigateToNextAction), typeof(Devart.FileCompare.NavigateToPreviousAction),
				typeof(Devart.FileCompare.NavigateToNextConflictAction), typeof(Devart.FileCompare.NavigateToPreviousConflictAction),
				typeof(Devart.FileCompare.SwapLeftRightAction), typeof(Devart.FileCompare.SwapLeftCenterAction), typeof(Devart.FileCompare.SwapRightCenterAction),
				typeof(Devart.FileCompare.SynchronizeScrollbarsAction), typeof(Devart.FileCompare.SymbolComparisonBySymbolAction),
				typeof(Devart.FileCompare.MergeReplaceToLeftAction), typeof(Devart.FileCompare.MergeReplaceToRightAction),
				typeof(Devart.FileCompare.MergeReplaceAllToLeftAction), typeof(Devart.FileCompare.MergeReplaceAllToRightAction),
				typeof(Devart.FileCompare.MergeInsertBeforeToLeftAction), typeof(Devart.FileCompare.MergeInsertBeforeToRightAction),
				typeof(Devart.FileCompare.MergeInsertAfterToLeftAction), typeof(Devart.FileCompare.MergeInsertAfterToRightAction),
				typeof(Devart.FileCompare.MergeRemoveCurrentBlockAction),
				typeof(Devart.FileCompare.LeftRightViewModeAction), typeof(Devart.FileCompare.LeftCenterRightViewModeAction),
				typeof(Devart.FileCompare.CenterRightViewModeAction), typeof(Devart.FileCompare.LeftCenterViewModeAction),
				typeof(Devart.FileCompare.LeftRightBottomViewModeAction),
			};
			foreach (Type type in types)
				this.actionService.RegisterAction(type, type);
		}

		protected abstract CompareUnit CreateUnitInstance(UnitIndex unitIndex, HostPanel hostPanel);

		protected virtual TextCompareOptions CreateOptions()
		{
			return new TextCompareOptions();
		}

		protected virtual TextComparer CreateTextComparer()
		{
			return new TextComparer(this);
		}

		/// <summary>Copies the options to the engine; shouldRecompare tells whether any changed.</summary>
		protected virtual void SynchronizeEngineOptions(out bool shouldRecompare)
		{
			shouldRecompare = false;
			if (this.engine.IgnoreCase != this.options.IgnoreCase)
			{
				this.engine.IgnoreCase = this.options.IgnoreCase;
				shouldRecompare = true;
			}
			if (this.engine.IgnoreSpaces != this.options.IgnoreSpaces)
			{
				this.engine.IgnoreSpaces = this.options.IgnoreSpaces;
				shouldRecompare = true;
			}
			if (this.engine.IgnoreNewLines != this.options.IgnoreNewLines)
			{
				this.engine.IgnoreNewLines = this.options.IgnoreNewLines;
				shouldRecompare = true;
			}
			if (this.engine.IgnoreComments != this.options.IgnoreComments)
			{
				this.engine.IgnoreComments = this.options.IgnoreComments;
				shouldRecompare = true;
			}
			if (this.engine.SymbolComparison != this.options.SymbolComparison)
			{
				this.engine.SymbolComparison = this.options.SymbolComparison;
				shouldRecompare = true;
			}
			ITextCompareEngineEx engineEx = this.engine as ITextCompareEngineEx;
			if (engineEx != null && engineEx.FindSimilarLines != this.options.FindSimilarLines)
			{
				engineEx.FindSimilarLines = this.options.FindSimilarLines;
				shouldRecompare = true;
			}
		}

		public virtual CompareUnit GetDefaultActiveUnit()
		{
			foreach (CompareUnit unit in this.unitsContainer.VisibleUnits)
				return unit;
			return null;
		}

		private void Options_OptionChanged(object sender, CompareOptionsChangeEventArgs e)
		{
			bool shouldRecompare;
			SynchronizeEngineOptions(out shouldRecompare);
			if (shouldRecompare)
				RecompareTexts();
			if (LocalOptionsChanged != null)
				LocalOptionsChanged(this, EventArgs.Empty);
			OnRequestUpdateUI();
		}

		private void OnRequestUpdateUI()
		{
			if (RequestUpdateUI != null)
				RequestUpdateUI(this, EventArgs.Empty);
		}

		#endregion

		#region Layout

		private HostPanel GetHostPanel(UnitIndex index)
		{
			HostPanel panel;
			if (!this.hostPanels.TryGetValue(index, out panel))
			{
				panel = new HostPanel();
				this.hostPanels.Add(index, panel);
			}
			return panel;
		}

		protected virtual void LayoutChanged(object sender, EventArgs e)
		{
			foreach (UnitIndex index in this.layoutManager.VisibleOrder)
			{
				if (this.unitsContainer[index] == null && CanShowUnit(index))
				{
					CompareUnit unit = CreateUnitInstance(index, GetHostPanel(index));
					this.unitsContainer.Add(index, unit);
					unit.CreateEditor();
				}
			}
			ArrangePanes();
			RecompareTexts();
			// A pane shown now scrolls with the others.
			if (this.activeUnit != null && this.activeUnit.Editor != null)
				OnUnitScrolled(this.activeUnit);
		}

		/// <summary>
		/// Places the shown panes side by side (or one above the other) with a link strip between
		/// each two neighbours; panes not shown are taken off the control.
		/// </summary>
		private void ArrangePanes()
		{
			SuspendLayout();
			List<CompareUnit> visible = new List<CompareUnit>(this.unitsContainer.VisibleUnits);
			foreach (CompareUnit unit in this.unitsContainer)
				if (!visible.Contains(unit) && unit.HostPanel != null)
					this.Controls.Remove(unit.HostPanel);
			foreach (LinkStrip strip in this.linkStrips)
			{
				this.Controls.Remove(strip);
				strip.Dispose();
			}
			this.linkStrips.Clear();
			for (int i = 0; i < visible.Count; i++)
			{
				if (visible[i].HostPanel != null && visible[i].HostPanel.Parent != this)
					this.Controls.Add(visible[i].HostPanel);
				if (i > 0)
				{
					LinkStrip strip = new LinkStrip(this, visible[i - 1], visible[i]);
					this.linkStrips.Add(strip);
					this.Controls.Add(strip);
				}
			}
			ResumeLayout(false);
			LayoutPanes();
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			LayoutPanes();
		}

		private void LayoutPanes()
		{
			if (this.layoutManager == null)
				return;
			List<CompareUnit> visible = new List<CompareUnit>(this.unitsContainer.VisibleUnits);
			if (visible.Count == 0)
				return;
			bool stacked = this.layoutManager.IsHorizontal;
			const int strip = 24;
			// The bottom place spans the width below the other panes.
			CompareUnit bottom = stacked || visible.Count < 2 ? null : this.unitsContainer[this.layoutManager.LayoutInfo.BottomUnitIndex];
			int height = bottom != null ? this.ClientSize.Height * 3 / 5 : this.ClientSize.Height;
			int count = bottom != null ? visible.Count - 1 : visible.Count;
			int total = (stacked ? this.ClientSize.Height : this.ClientSize.Width) - strip * (count - 1);
			int size = Math.Max(10, total / count);
			int pos = 0;
			for (int i = 0; i < visible.Count; i++)
			{
				if (i > 0)
				{
					LinkStrip link = this.linkStrips[i - 1];
					link.Visible = !stacked && visible[i - 1] != bottom && visible[i] != bottom;
					if (link.Visible || stacked)
					{
						link.Bounds = stacked ? new Rectangle(0, pos, this.ClientSize.Width, strip) : new Rectangle(pos, 0, strip, height);
						pos += strip;
					}
				}
				HostPanel panel = visible[i].HostPanel;
				if (visible[i] == bottom)
				{
					if (panel != null)
						panel.Bounds = new Rectangle(0, height, this.ClientSize.Width, this.ClientSize.Height - height);
					continue;
				}
				if (panel != null)
					panel.Bounds = stacked ? new Rectangle(0, pos, this.ClientSize.Width, size) : new Rectangle(pos, 0, size, height);
				pos += size;
			}
		}

		#endregion

		#region Comparison

		/// <summary>Compares a pane again after its text was replaced (a new file was loaded).</summary>
		public void InitializeResults(CompareUnit unit)
		{
			RecompareTexts();
		}

		/// <summary>
		/// Compares each pair of neighbouring panes, stores the blocks in both panes and repaints
		/// their differences.
		/// </summary>
		public void RecompareTexts()
		{
			if (this.comparerManager == null)
				return;
			this.recompareTimer.Stop();
			List<CompareUnit> visible = new List<CompareUnit>(this.unitsContainer.VisibleUnits);
			foreach (CompareUnit unit in this.unitsContainer)
			{
				unit.LeftResultsContainer.Clear();
				unit.RightResultsContainer.Clear();
			}
			for (int i = 0; i + 1 < visible.Count; i++)
			{
				CompareUnit left = visible[i];
				CompareUnit right = visible[i + 1];
				if (left.Editor == null || right.Editor == null)
					continue;
				// Of three panes the middle one is the base: both sides are compared with it.
				bool toMiddle = visible.Count == 3 && i == 1;
				CompareUnit source = toMiddle ? right : left;
				CompareUnit target = toMiddle ? left : right;
				CompareCompletedResult result;
				try
				{
					result = this.comparerManager.Compare(source, target);
				}
				catch (Exception ex)
				{
					OnOperationFailed(ex);
					continue;
				}
				IComparedBlocks leftBlocks = toMiddle ? result.TargetResults : result.SourceResults;
				IComparedBlocks rightBlocks = toMiddle ? result.SourceResults : result.TargetResults;
				left.RightResultsContainer.Blocks = leftBlocks;
				left.RightResultsContainer.OtherBlocks = rightBlocks;
				left.RightResultsContainer.OtherUnit = right;
				right.LeftResultsContainer.Blocks = rightBlocks;
				right.LeftResultsContainer.OtherBlocks = leftBlocks;
				right.LeftResultsContainer.OtherUnit = left;
				left.RightResultsContainer.MoveBlocks = right.LeftResultsContainer.OtherMoveBlocks = toMiddle ? result.TargetMoveResults : result.SourceMoveResults;
				right.LeftResultsContainer.MoveBlocks = left.RightResultsContainer.OtherMoveBlocks = toMiddle ? result.SourceMoveResults : result.TargetMoveResults;
				OnCompareCompleted(source, target, result);
			}
			this.mergeBlocks = CompareThreeWay();
			UpdateMarks();
			this.comparerManager.RaiseCompareCompleted();
			OnRequestUpdateUI();
		}

		protected virtual void OnCompareCompleted(CompareUnit sourceUnit, CompareUnit targetUnit, CompareCompletedResult compareCompletedResult)
		{
		}

		/// <summary>
		/// The changed regions of a three-way comparison, in base order: the first pane is mine,
		/// the second theirs and MergeBaseUnit the base, shown or not. Empty without a base.
		/// </summary>
		public IList<MergeBlock> MergeBlocks
		{
			get { return this.mergeBlocks; }
		}

		/// <summary>The pane of the three-way comparison's base: the third one.</summary>
		protected virtual CompareUnit MergeBaseUnit
		{
			get { return this.unitsContainer[UnitIndex.Base]; }
		}

		private IList<MergeBlock> CompareThreeWay()
		{
			ITextCompareEngineEx engineEx = this.engine as ITextCompareEngineEx;
			CompareUnit mine = this.unitsContainer[UnitIndex.Left], theirs = this.unitsContainer[UnitIndex.Right], baseUnit = this.MergeBaseUnit;
			if (engineEx == null || mine == null || theirs == null || baseUnit == null || mine.Editor == null || theirs.Editor == null || baseUnit.Editor == null)
				return new List<MergeBlock>();
			try
			{
				return engineEx.CompareTexts(new CompareTextInfo(mine.Editor.Text, new TextLexicalParser(), null),
					new CompareTextInfo(baseUnit.Editor.Text, new TextLexicalParser(), null),
					new CompareTextInfo(theirs.Editor.Text, new TextLexicalParser(), null)).Blocks;
			}
			catch (Exception ex)
			{
				OnOperationFailed(ex);
				return new List<MergeBlock>();
			}
		}

		/// <summary>The lines of a merge block in a pane (mine, theirs or base), or null for another pane.</summary>
		public BlockScope? GetMergeScope(CompareUnit unit, MergeBlock block)
		{
			if (unit == null)
				return null;
			if (unit == this.unitsContainer[UnitIndex.Left])
				return block.MineScope;
			if (unit == this.unitsContainer[UnitIndex.Right])
				return block.TheirsScope;
			if (unit == this.MergeBaseUnit)
				return block.BaseScope;
			return null;
		}

		internal void OnUnitTextChanged(CompareUnit unit)
		{
			this.recompareTimer.Stop();
			this.recompareTimer.Start();
			// The window of the comparison's document shows that it is modified now.
			IDocument document = GetService<IDocument>();
			if (document != null && document.Window != null)
				document.Window.OnDocumentStateChanged();
		}

		internal void OnUnitScrolled(CompareUnit unit)
		{
			if (!this.syncingScroll && this.options != null && this.options.EnableScrollSynchronization)
			{
				this.syncingScroll = true;
				try
				{
					foreach (CompareUnit other in this.unitsContainer.VisibleUnits)
						if (other != unit && other.Editor != null)
							other.Editor.FirstVisibleLine = MapLine(unit, other, unit.Editor.FirstVisibleLine);
				}
				finally
				{
					this.syncingScroll = false;
				}
			}
			foreach (LinkStrip strip in this.linkStrips)
				strip.Invalidate();
		}

		/// <summary>
		/// The line of another pane that matches a line of this one: inside a block pair the same
		/// offset (kept inside the other block), between blocks the same distance from the last
		/// block end.
		/// </summary>
		public int MapLine(CompareUnit unit, CompareUnit other, int line)
		{
			IComparedBlocks own, others;
			if (!GetBlocks(unit, other, out own, out others) && !GetBlocks(other, unit, out others, out own))
				return line;
			int fromEnd = 0, toEnd = 0;
			for (int i = 0; i < own.Count && i < others.Count; i++)
			{
				BlockScope from = own[i].Scope, to = others[i].Scope;
				if (line < from.StartLine)
					return toEnd + (line - fromEnd);
				if (line < from.EndLine)
					return to.StartLine + Math.Min(line - from.StartLine, Math.Max(0, to.LineCount - 1));
				fromEnd = from.EndLine;
				toEnd = to.EndLine;
			}
			return toEnd + (line - fromEnd);
		}

		private static ResultsContainer GetContainer(CompareUnit unit, CompareUnit other)
		{
			return unit.RightResultsContainer.OtherUnit == other ? unit.RightResultsContainer : unit.LeftResultsContainer.OtherUnit == other ? unit.LeftResultsContainer : null;
		}

		private static bool GetBlocks(CompareUnit unit, CompareUnit other, out IComparedBlocks own, out IComparedBlocks others)
		{
			ResultsContainer container = GetContainer(unit, other);
			own = container != null ? container.Blocks : null;
			others = container != null ? container.OtherBlocks : null;
			return own != null && others != null;
		}

		private static bool IsDifference(ComparedBlock block)
		{
			return block.State != ComparisonState.Identical && block.State != ComparisonState.None && block.State != ComparisonState.Unknown;
		}

		/// <summary>
		/// The differing block pairs of two panes in line order: item [0] is the block of the
		/// first pane, [1] the matching block of the second.
		/// </summary>
		public IList<ComparedBlock[]> GetDifferences(CompareUnit unit, CompareUnit other)
		{
			List<ComparedBlock[]> pairs = new List<ComparedBlock[]>();
			IComparedBlocks own, others;
			if (unit != null && other != null && GetBlocks(unit, other, out own, out others))
			{
				for (int i = 0; i < own.Count && i < others.Count; i++)
					if (IsDifference(own[i]) || IsDifference(others[i]))
						pairs.Add(new ComparedBlock[] { own[i], others[i] });
			}
			return pairs;
		}

		/// <summary>
		/// The moved blocks of two neighbouring panes: item [0] is a block of the first pane, [1]
		/// where it went in the second.
		/// </summary>
		public IList<ComparedBlock[]> GetMovedBlocks(CompareUnit unit, CompareUnit other)
		{
			List<ComparedBlock[]> pairs = new List<ComparedBlock[]>();
			ResultsContainer container = unit != null && other != null ? GetContainer(unit, other) : null;
			for (int i = 0; container != null && container.MoveBlocks != null && i < container.MoveBlocks.Count && i < container.OtherMoveBlocks.Count; i++)
				pairs.Add(new ComparedBlock[] { container.MoveBlocks[i], container.OtherMoveBlocks[i] });
			return pairs;
		}

		/// <summary>
		/// The index of the difference that holds a line of the pane (an empty block holds the line
		/// it stands before), or -1.
		/// </summary>
		public int FindDifference(CompareUnit unit, CompareUnit other, int line)
		{
			IList<ComparedBlock[]> pairs = GetDifferences(unit, other);
			for (int i = 0; i < pairs.Count; i++)
			{
				BlockScope scope = pairs[i][0].Scope;
				if (scope.LineCount == 0 ? line == scope.StartLine : line >= scope.StartLine && line < scope.EndLine)
					return i;
			}
			return -1;
		}

		/// <summary>The pane the active pane is compared with (its right neighbour, or else its left one).</summary>
		public CompareUnit GetCounterpart(CompareUnit unit)
		{
			if (unit == null)
				return null;
			return this.unitsMapping.GetNextUnit(unit) ?? this.unitsMapping.GetPreviousUnit(unit);
		}

		#endregion

		#region Painting

		/// <summary>
		/// Gives each pane the marks of its differences: whole changed lines, a thin line where
		/// the other side has lines this one lacks, and the changed characters inside lines.
		/// </summary>
		private void UpdateMarks()
		{
			foreach (CompareUnit unit in this.unitsContainer)
			{
				if (unit.Editor == null)
					continue;
				List<TextMark> marks = new List<TextMark>();
				AddMarks(marks, unit, unit.LeftResultsContainer, false);
				AddMarks(marks, unit, unit.RightResultsContainer, true);
				foreach (ResultsContainer container in new ResultsContainer[] { unit.LeftResultsContainer, unit.RightResultsContainer })
					foreach (ComparedBlock[] pair in GetMovedBlocks(unit, container.OtherUnit))
						marks.Add(new TextMark(pair[0].Scope.StartLine, pair[0].Scope.LineCount, this.palette.MovedBlock));
				foreach (MergeBlock block in this.mergeBlocks)
				{
					BlockScope? scope = GetMergeScope(unit, block);
					if (block.IsConflict && scope.HasValue)
						marks.Add(new TextMark(scope.Value.StartLine, scope.Value.LineCount, this.palette.Conflict));
				}
				unit.Editor.SetMarks(marks);
			}
			UpdateHiddenRanges();
		}

		/// <summary>Whether the unchanged regions of the panes are collapsed, each to one marker line.</summary>
		public bool UnchangedRegionsCollapsed
		{
			get { return this.unchangedRegionsCollapsed; }
			set
			{
				this.unchangedRegionsCollapsed = value;
				UpdateHiddenRanges();
			}
		}

		/// <summary>
		/// While collapsed, hides in each pane the runs of two or more lines no difference or moved
		/// block touches (where the other side has lines this one lacks, the lines around the gap
		/// stay); else shows all lines.
		/// </summary>
		private void UpdateHiddenRanges()
		{
			foreach (CompareUnit unit in this.unitsContainer)
			{
				ITextEditorEx editor = unit.Editor;
				if (editor == null || (!this.unchangedRegionsCollapsed && editor.HiddenRanges.Count == 0))
					continue;
				bool[] changed = new bool[editor.LinesCount];
				List<ComparedBlock[]> pairs = new List<ComparedBlock[]>();
				foreach (ResultsContainer container in new ResultsContainer[] { unit.LeftResultsContainer, unit.RightResultsContainer })
				{
					pairs.AddRange(GetDifferences(unit, container.OtherUnit));
					pairs.AddRange(GetMovedBlocks(unit, container.OtherUnit));
				}
				foreach (ComparedBlock[] pair in pairs)
					for (int line = Math.Max(0, pair[0].Scope.StartLine - (pair[0].Scope.LineCount == 0 ? 1 : 0)); line < Math.Max(pair[0].Scope.EndLine, pair[0].Scope.StartLine + 1) && line < changed.Length; line++)
						changed[line] = true;
				List<BlockScope> hidden = new List<BlockScope>();
				for (int start = 0, line = 0; this.unchangedRegionsCollapsed && line <= changed.Length; line++)
				{
					if (line < changed.Length && !changed[line])
						continue;
					if (line - start > 1)
						hidden.Add(new BlockScope(start, line));
					start = line + 1;
				}
				editor.HiddenRanges = hidden;
			}
			foreach (LinkStrip strip in this.linkStrips)
				strip.Invalidate();
		}

		/// <summary>
		/// Draws a pane's differences through a renderer (for an editor that shows no marks
		/// itself): changed blocks, lines only on this side, and a line where the other side has
		/// lines this one lacks.
		/// </summary>
		internal void DrawDifferences(CompareUnit unit, IDiffEditorRenderer renderer)
		{
			if (!this.showDifferences)
				return;
			foreach (ResultsContainer container in new ResultsContainer[] { unit.LeftResultsContainer, unit.RightResultsContainer })
			{
				foreach (ComparedBlock[] pair in GetDifferences(unit, container.OtherUnit))
				{
					BlockScope scope = pair[0].Scope;
					ComparisonState state = pair[1].Scope.LineCount > 0 ? pair[0].State : container == unit.RightResultsContainer ? ComparisonState.LeftOnly : ComparisonState.RightOnly;
					renderer.DrawBlock(unit.Editor.GetLineTop(scope.StartLine), unit.Editor.GetLineTop(scope.EndLine), state, pair[0].Result.IsConflict, false, false, true);
				}
			}
		}

		private void AddMarks(List<TextMark> marks, CompareUnit unit, ResultsContainer container, bool isSource)
		{
			if (container.IsEmpty || container.OtherBlocks == null)
				return;
			for (int i = 0; i < container.Blocks.Count && i < container.OtherBlocks.Count; i++)
			{
				ComparedBlock block = container.Blocks[i];
				ComparedBlock other = container.OtherBlocks[i];
				if (!IsDifference(block) && !IsDifference(other))
					continue;
				Color color;
				if (block.Scope.LineCount == 0)
					color = isSource ? this.palette.AddedLine : this.palette.RemovedLine;
				else if (other.Scope.LineCount == 0)
					color = isSource ? this.palette.RemovedLine : this.palette.AddedLine;
				else
					color = block.State == ComparisonState.Modified ? this.palette.SimilarLine : this.palette.ChangedLine;
				if (block.Result.IsConflict)
					color = this.palette.Conflict;
				if (block.Scope.LineCount == 0)
					color = ControlPaint.Dark(color);
				marks.Add(new TextMark(block.Scope.StartLine, block.Scope.LineCount, color));
				foreach (InlineDifference difference in block.InlineDifferences)
					marks.Add(new TextMark(difference.Line, difference.Start, difference.Length, this.palette.InlineChange));
			}
		}

		#endregion

		#region Navigation

		/// <summary>Shows a line of a pane (and the matching lines of the others), optionally selecting it.</summary>
		public void GoTo(CompareUnit unit, int line, bool select)
		{
			if (unit == null || unit.Editor == null)
				return;
			if (select)
				unit.Editor.SelectLines(line, 1);
			unit.Editor.CaretPosition = new Point(0, line);
			int top = Math.Max(0, line - unit.Editor.VisibleLinesCount / 3);
			unit.Editor.FirstVisibleLine = top;
			OnUnitScrolled(unit);
		}

		/// <summary>
		/// Moves the active pane to the next (or previous) difference from its caret and selects
		/// the block in both panes; false when there is none that way.
		/// </summary>
		public bool NavigateToDifference(bool next)
		{
			CompareUnit unit, other;
			IList<ComparedBlock[]> pairs;
			int target = FindNextDifference(next, out unit, out other, out pairs);
			if (target < 0)
				return false;
			SelectDifference(unit, other, pairs[target]);
			return true;
		}

		public bool HasDifference(bool next)
		{
			CompareUnit unit, other;
			IList<ComparedBlock[]> pairs;
			return FindNextDifference(next, out unit, out other, out pairs) >= 0;
		}

		/// <summary>
		/// Moves the active pane (mine, theirs or base; else mine) to the next (or previous)
		/// conflict from its caret and selects its lines in the three panes; false when there is none.
		/// </summary>
		public bool NavigateToConflict(bool next)
		{
			CompareUnit unit;
			MergeBlock block = FindNextConflict(next, out unit);
			if (block == null)
				return false;
			this.syncingScroll = true;
			try
			{
				foreach (CompareUnit other in new CompareUnit[] { this.unitsContainer[UnitIndex.Left], this.MergeBaseUnit, this.unitsContainer[UnitIndex.Right], unit })
				{
					BlockScope? scope = GetMergeScope(other, block);
					if (scope.HasValue && other.Editor != null)
						other.Editor.SelectLines(scope.Value.StartLine, scope.Value.LineCount);
				}
			}
			finally
			{
				this.syncingScroll = false;
			}
			foreach (LinkStrip strip in this.linkStrips)
				strip.Invalidate();
			return true;
		}

		public bool HasConflict(bool next)
		{
			CompareUnit unit;
			return FindNextConflict(next, out unit) != null;
		}

		private MergeBlock FindNextConflict(bool next, out CompareUnit unit)
		{
			unit = this.activeUnit;
			if (unit == null || (unit != this.unitsContainer[UnitIndex.Right] && unit != this.MergeBaseUnit))
				unit = this.unitsContainer[UnitIndex.Left];
			if (unit == null || unit.Editor == null)
				return null;
			int line = unit.Editor.Selection.Y;
			MergeBlock found = null;
			foreach (MergeBlock block in this.mergeBlocks)
			{
				if (!block.IsConflict)
					continue;
				BlockScope scope = GetMergeScope(unit, block).Value;
				bool contains = scope.LineCount == 0 ? line == scope.StartLine : line >= scope.StartLine && line < scope.EndLine;
				if (next && scope.StartLine > line && !contains)
					return block;
				if (!next && scope.StartLine < line && !contains)
					found = block;
			}
			return found;
		}

		private int FindNextDifference(bool next, out CompareUnit unit, out CompareUnit other, out IList<ComparedBlock[]> pairs)
		{
			unit = this.activeUnit ?? GetDefaultActiveUnit();
			other = GetCounterpart(unit);
			pairs = GetDifferences(unit, other);
			if (pairs.Count == 0 || unit.Editor == null)
				return -1;
			int line = unit.Editor.Selection.Y;
			int current = FindDifference(unit, other, line);
			if (current >= 0)
				return next ? (current + 1 < pairs.Count ? current + 1 : -1) : current - 1;
			if (next)
			{
				for (int i = 0; i < pairs.Count; i++)
					if (pairs[i][0].Scope.StartLine > line)
						return i;
				return -1;
			}
			for (int i = pairs.Count - 1; i >= 0; i--)
				if (pairs[i][0].Scope.StartLine < line)
					return i;
			return -1;
		}

		private void SelectDifference(CompareUnit unit, CompareUnit other, ComparedBlock[] pair)
		{
			this.syncingScroll = true;
			try
			{
				other.Editor.SelectLines(pair[1].Scope.StartLine, pair[1].Scope.LineCount);
				unit.Editor.SelectLines(pair[0].Scope.StartLine, pair[0].Scope.LineCount);
			}
			finally
			{
				this.syncingScroll = false;
			}
			foreach (LinkStrip strip in this.linkStrips)
				strip.Invalidate();
		}

		#endregion

		#region Merging

		/// <summary>Puts the lines of the source block of a difference in place of the target's block.</summary>
		public bool ReplaceBlock(CompareUnit source, CompareUnit target, int index)
		{
			ComparedBlock[] pair = GetPair(source, target, index);
			if (pair == null)
				return false;
			return ReplaceLines(target, pair[1].Scope.StartLine, pair[1].Scope.LineCount, GetLines(source, pair[0].Scope));
		}

		/// <summary>Inserts the lines of the source block before (or after) the target's block.</summary>
		public bool InsertBlock(CompareUnit source, CompareUnit target, int index, bool after)
		{
			ComparedBlock[] pair = GetPair(source, target, index);
			if (pair == null)
				return false;
			int line = after ? pair[1].Scope.EndLine : pair[1].Scope.StartLine;
			return ReplaceLines(target, line, 0, GetLines(source, pair[0].Scope));
		}

		/// <summary>Removes the block of a difference from a pane.</summary>
		public bool RemoveBlock(CompareUnit unit, CompareUnit other, int index)
		{
			ComparedBlock[] pair = GetPair(unit, other, index);
			if (pair == null || pair[0].Scope.LineCount == 0)
				return false;
			return ReplaceLines(unit, pair[0].Scope.StartLine, pair[0].Scope.LineCount, new string[0]);
		}

		/// <summary>Replaces every differing block of the target with the source's, last first.</summary>
		public bool ReplaceAll(CompareUnit source, CompareUnit target)
		{
			IList<ComparedBlock[]> pairs = GetDifferences(source, target);
			if (pairs.Count == 0 || target.Editor.ReadOnly)
				return false;
			this.recompareTimer.Stop();
			for (int i = pairs.Count - 1; i >= 0; i--)
				ReplaceLinesCore(target, pairs[i][1].Scope.StartLine, pairs[i][1].Scope.LineCount, GetLines(source, pairs[i][0].Scope));
			RecompareTexts();
			return true;
		}

		private ComparedBlock[] GetPair(CompareUnit unit, CompareUnit other, int index)
		{
			IList<ComparedBlock[]> pairs = GetDifferences(unit, other);
			return index >= 0 && index < pairs.Count ? pairs[index] : null;
		}

		private static string[] GetLines(CompareUnit unit, BlockScope scope)
		{
			string[] lines = new string[scope.LineCount];
			for (int i = 0; i < lines.Length; i++)
				lines[i] = unit.Editor.GetLine(scope.StartLine + i);
			return lines;
		}

		private bool ReplaceLines(CompareUnit unit, int startLine, int lineCount, string[] lines)
		{
			if (unit.Editor == null || unit.Editor.ReadOnly)
				return false;
			this.recompareTimer.Stop();
			ReplaceLinesCore(unit, startLine, lineCount, lines);
			RecompareTexts();
			return true;
		}

		/// <summary>
		/// Replaces whole lines of a pane. A range that reaches the last line takes the line break
		/// before it, so no empty line is left at the end.
		/// </summary>
		private static void ReplaceLinesCore(CompareUnit unit, int startLine, int lineCount, string[] lines)
		{
			ITextEditorEx editor = unit.Editor;
			int count = editor.LinesCount;
			string text = string.Join("\n", lines);
			if (startLine + lineCount < count)
			{
				editor.ReplaceText(new Point(0, startLine), new Point(0, startLine + lineCount), lines.Length > 0 ? text + "\n" : string.Empty);
			}
			else if (startLine > 0)
			{
				int last = count - 1;
				Point start = new Point(editor.GetLineLength(startLine - 1), startLine - 1);
				Point end = lineCount > 0 ? new Point(editor.GetLineLength(last), last) : start;
				editor.ReplaceText(start, end, lines.Length > 0 ? "\n" + text : string.Empty);
			}
			else
			{
				editor.ReplaceText(Point.Empty, new Point(editor.GetLineLength(count - 1), count - 1), text);
			}
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.recompareTimer.Dispose();
				if (this.colorProvider != null)
					this.colorProvider.Changed -= ColorProvider_Changed;
				if (this.options != null)
					this.options.OptionChanged -= Options_OptionChanged;
				foreach (CompareUnit unit in new List<CompareUnit>(this.unitsContainer))
					unit.Dispose();
				this.unitsContainer.Clear();
			}
			base.Dispose(disposing);
		}

		private void ColorProvider_Changed(object sender, EventArgs e)
		{
			this.palette.UpdateColors(this.colorProvider);
			UpdateMarks();
		}

		#region Nested types

		/// <summary>
		/// The outcome of comparing two panes: the blocks of each side and the moved-block links.
		/// </summary>
		public class CompareCompletedResult
		{
			public CompareCompletedResult(IComparedBlocks sourceResults, IComparedBlocks targetResults, IComparedBlocks sourceMoveResults, IComparedBlocks targetMoveResults)
			{
				this.SourceResults = sourceResults;
				this.TargetResults = targetResults;
				this.SourceMoveResults = sourceMoveResults;
				this.TargetMoveResults = targetMoveResults;
			}

			public IComparedBlocks SourceResults { get; private set; }

			public IComparedBlocks TargetResults { get; private set; }

			public IComparedBlocks SourceMoveResults { get; private set; }

			public IComparedBlocks TargetMoveResults { get; private set; }
		}

		/// <summary>
		/// Compares the texts of two panes with the control's engine. Subclasses prepare per-pair
		/// state in OnPrepareCompare and may replace the work in CompareWorker.
		/// </summary>
		public class TextComparer
		{
			private readonly TextCompareControl compareControl;
			protected string _sourceText;
			protected string _targetText;

			public TextComparer(TextCompareControl compareControl)
			{
				this.compareControl = compareControl;
			}

			internal CompareCompletedResult Compare(CompareUnit sourceUnit, CompareUnit targetUnit)
			{
				_sourceText = sourceUnit.Editor.Text;
				_targetText = targetUnit.Editor.Text;
				SetDefaultResults(sourceUnit.Editor.LinesCount, targetUnit.Editor.LinesCount);
				OnPrepareCompare(sourceUnit, targetUnit);
				IComparedBlocks sourceResults, targetResults, sourceMoves, targetMoves;
				try
				{
					CompareWorker(_sourceText, _targetText, out sourceResults, out targetResults, out sourceMoves, out targetMoves);
				}
				finally
				{
					OnReleaseCompare();
				}
				return CreateCompareCompletedResult(sourceResults, targetResults, sourceMoves ?? new ComparedBlocks(), targetMoves ?? new ComparedBlocks());
			}

			protected virtual void SetDefaultResults(int sourceLineCount, int targetLineCount)
			{
			}

			protected virtual void OnPrepareCompare(CompareUnit sourceUnit, CompareUnit targetUnit)
			{
			}

			protected virtual void OnReleaseCompare()
			{
				_sourceText = null;
				_targetText = null;
			}

			protected virtual CompareCompletedResult CreateCompareCompletedResult(IComparedBlocks sourceResults, IComparedBlocks targetResults, IComparedBlocks sourceMoveResults, IComparedBlocks targetMoveResults)
			{
				return new CompareCompletedResult(sourceResults, targetResults, sourceMoveResults, targetMoveResults);
			}

			/// <summary>Compares the two texts as plain text with the engine.</summary>
			protected virtual void CompareWorker(string sourceText, string targetText, out IComparedBlocks newSourceResults, out IComparedBlocks newTargetResults, out IComparedBlocks newSourceScopeLinks, out IComparedBlocks newTargetScopeLinks)
			{
				ITextCompareResults results = this.compareControl.Engine.CompareTexts(
					new CompareTextInfo(sourceText, new TextLexicalParser(), null),
					new CompareTextInfo(targetText, new TextLexicalParser(), null));
				ConvertResults(results, out newSourceResults, out newTargetResults);
				newSourceScopeLinks = new ComparedBlocks();
				newTargetScopeLinks = new ComparedBlocks();
			}

			/// <summary>Joins the results stored in each compared region into one list.</summary>
			protected ITextCompareResults ConvertResultsToFlatForm(List<StructureResult> results)
			{
				return TextCompareResults.FromRegions(results);
			}

			protected void ConvertResults(ITextCompareResults results, out IComparedBlocks sourceResults, out IComparedBlocks targetResults)
			{
				sourceResults = new ComparedBlocks(results.SourceBlocks);
				targetResults = new ComparedBlocks(results.TargetBlocks);
			}
		}

		/// <summary>
		/// The strip between two panes: joins each differing block of the left pane with its
		/// block in the right pane.
		/// </summary>
		private sealed class LinkStrip : Control
		{
			private readonly TextCompareControl owner;
			private readonly CompareUnit left;
			private readonly CompareUnit right;

			public LinkStrip(TextCompareControl owner, CompareUnit left, CompareUnit right)
			{
				this.owner = owner;
				this.left = left;
				this.right = right;
				SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
				this.BackColor = SystemColors.Control;
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				base.OnPaint(e);
				if (this.left.Editor == null || this.right.Editor == null || this.left.Editor.Control == null || this.right.Editor.Control == null)
					return;
				e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
				using (Brush fill = new SolidBrush(Color.FromArgb(90, this.owner.palette.Link)))
				using (Pen pen = new Pen(this.owner.palette.Link))
				{
					foreach (ComparedBlock[] pair in this.owner.GetDifferences(this.left, this.right))
						DrawLink(e.Graphics, fill, pen, pair);
				}
				// A moved block is joined with where it went in the moved block colour.
				using (Brush fill = new SolidBrush(this.owner.palette.MovedBlock))
				using (Pen pen = new Pen(Color.FromArgb(255, this.owner.palette.MovedBlock), 2))
				{
					foreach (ComparedBlock[] pair in this.owner.GetMovedBlocks(this.left, this.right))
						DrawLink(e.Graphics, fill, pen, pair);
				}
			}

			private void DrawLink(Graphics graphics, Brush fill, Pen pen, ComparedBlock[] pair)
			{
				int lt = ToStrip(this.left, pair[0].Scope.StartLine);
				int lb = ToStrip(this.left, pair[0].Scope.EndLine);
				int rt = ToStrip(this.right, pair[1].Scope.StartLine);
				int rb = ToStrip(this.right, pair[1].Scope.EndLine);
				if (Math.Max(lb, rb) < 0 || Math.Min(lt, rt) > this.Height)
					return;
				Point[] shape = new Point[] { new Point(0, lt), new Point(this.Width, rt), new Point(this.Width, rb), new Point(0, lb) };
				graphics.FillPolygon(fill, shape);
				graphics.DrawPolygon(pen, shape);
			}

			private int ToStrip(CompareUnit unit, int line)
			{
				Control control = unit.Editor.Control;
				Point screen = control.PointToScreen(new Point(0, unit.Editor.GetLineTop(line)));
				return PointToClient(screen).Y;
			}
		}

		#endregion
	}
}
