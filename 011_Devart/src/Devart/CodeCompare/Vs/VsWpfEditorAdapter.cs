/*
 * Adapts a Visual Studio WPF text view for side-by-side comparison. The constructor finds the
 * view's visual element and the nearest Grid above it, then hides margin elements and locates the
 * vertical and horizontal scroll bar panels. It also lays a transparent DockPanel holding a
 * WpfDiffRenderer over the text area. The renderer's Render event is passed on to this class's
 * subscribers, and mouse events from the view are turned into TextMouseEventArgs for
 * OnMouseAction. A 100 ms WinForms timer gathers size and caret changes into one Invalidate of the
 * compare control. Coordinate methods convert between WPF logical units and device pixels through
 * the DPI helper and apply the zoom level, and UpdateScrollBarsAppearance moves the vertical
 * scroll bar panel between grids.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.Common;
using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Formatting;
using Microsoft.VisualStudio.TextManager.Interop;
using System.Windows.Media;
using UnsafeNativeMethods = Devart.Common.UnsafeNativeMethods;
using System.Windows.Input;
using winforms = System.Windows.Forms;
using System.Drawing;
using Microsoft.VisualStudio.OLE.Interop;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Editor;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Rectangle = System.Drawing.Rectangle;
using Panel = System.Windows.Controls.Panel;
using MouseEventHandler = System.Windows.Input.MouseEventHandler;
using TextSpan = Devart.Shell.TextSpan;


namespace Devart.CodeCompare.Vs
{
  /// <summary>
  /// Construction either finishes every step and sets _isInitialized, or it throws. A
  /// MessageException is thrown as is; any other failure is wrapped in an
  /// InvalidOperationException.
  /// </summary>
  public sealed class VsWpfEditorAdapter : VsEditorAdapter, IDiffRendererSupport, IDiffTagsSupport
  {
    /// <summary>
    /// Index passed to GetSystemMetrics to read the system width of a vertical scroll bar in device
    /// pixels.
    /// </summary>
    const int SM_CXVSCROLL = 2;

    readonly IComponentModel componentModel;
    /// <summary>
    /// Chosen in the constructor by Visual Studio version; GetControl matches it against full type
    /// names to find the panel holding the vertical scroll bar.
    /// </summary>
    string verticalScrollBarTypeName = string.Empty;
    /// <summary>
    /// Wraps CornerPanel for the row appended at gridRow; it is attached to or detached from the
    /// grid only by UpdateScrollBarsAppearance.
    /// </summary>
    HwndHost verticalScrollBarHolder;
    IWpfTextView wpfTextView;
    WpfDiffRenderer renderer;
    /// <summary>
    /// Column of the vertical scroll bar panel inside gridWithDiffControl; used to size the
    /// overlay's column span and to put the panel back in its column.
    /// </summary>
    int gridColumn;
    /// <summary>
    /// Index of the Auto-height row this adapter appends to gridWithVScrollBarControl.
    /// </summary>
    int gridRow;
    /// <summary>
    /// First Grid found among at most three visual ancestors of the text view's visual element.
    /// </summary>
    Grid gridWithDiffControl;
    FrameworkElement diffControl;
    Grid gridWithVScrollBarControl;
    Panel vscrollBarControl;
    /// <summary>
    /// Leftmost Grid child (lowest column) that is neither the vertical nor the horizontal scroll
    /// bar panel; it receives the vertical scroll bar when that bar is moved to the left.
    /// </summary>
    Grid gridWithHScrollBarControl;
    Panel hscrollBarControl;
    /// <summary>
    /// Child of gridWithVScrollBarControl whose type matches a resource name, or else its first
    /// child; it is kept collapsed.
    /// </summary>
    UIElement verticalScrollBar;
    DockPanel dockPanel;
    /// <summary>
    /// Left spacer in the dock panel; its width is zero unless the vertical scroll bar has been
    /// moved left, and then it matches that bar's width so the renderer is not drawn under it.
    /// </summary>
    Canvas canvasLeft;
    /// <summary>
    /// Created lazily the first time GetPointOfLineColumn needs it.
    /// </summary>
    IScrollMap scrollMap;
    Timer invalidateTimer;
    Rectangle lastSelection;
    bool ignoreScrollBarVisibility;
    /// <summary>
    /// Spans held back until a diff tagger is registered for this view.
    /// </summary>
    ICollection<TextSpan> tempSpans;
    ISpanTracker spanTracker;

    public VsWpfEditorAdapter(System.IServiceProvider serviceProvider, IVsWindowFrame docFrame)
      : base(serviceProvider, docFrame)
    {
      // Version 16 and later use a different type name for the vertical scroll bar.
      if (VsUtils.GetVSVersion() >= 16)
        this.verticalScrollBarTypeName = ResourceStrings.ResolveString(-971267845);
      else
        this.verticalScrollBarTypeName = ResourceStrings.ResolveString(-971267750);
      // Each step appends a line here, so a failed construction reports in its message how far the
      // setup got.
      System.Text.StringBuilder caption = new System.Text.StringBuilder();
      try
      {
        caption.AppendLine(ResourceStrings.ResolveString(-971267791));

        this.componentModel = serviceProvider.GetService(typeof(SComponentModel)) as IComponentModel;
        caption.AppendLine(ResourceStrings.ResolveString(-971267625));
        IVsEditorAdaptersFactoryService service = componentModel.GetService<IVsEditorAdaptersFactoryService>();
        try
        {
          caption.AppendLine(ResourceStrings.ResolveString(-971267635));
          this.wpfTextView = service.GetWpfTextView(this.TextView);
        }
        catch
        {
          // Any failure to get the WPF view becomes a MessageException, which the outer catch
          // rethrows unchanged.
          throw new MessageException(ResourceStrings.ResolveString(-971267591));
        }

        if (this.wpfTextView == null)
          throw new MessageException(ResourceStrings.ResolveString(-971267705));

        caption.AppendLine(ResourceStrings.ResolveString(-971267652));
        this.diffControl = wpfTextView.VisualElement;
        if (this.diffControl == null)
          throw new NotSupportedEditorException(ResourceStrings.ResolveString(-971264429));

        // Climbs at most three parents and stops at the first Grid or at the root. If the
        // grandparent is a Grid, the loop ends when i is 1.
        DependencyObject current = this.diffControl;
        for (int i = 0; i < 3; i++)
        {
          DependencyObject parent = VisualTreeHelper.GetParent(current);
          this.gridWithDiffControl = parent as Grid;
          if (this.gridWithDiffControl != null || parent == null)
            break;
          current = parent;
        }
        if (this.gridWithDiffControl == null)
          throw new NotSupportedEditorException(ResourceStrings.ResolveString(-971264385));

        caption.AppendLine(ResourceStrings.ResolveString(-971264482));
        //hide Selection Margin
        HideSelectionMargin(this.gridWithDiffControl);

        caption.AppendLine(ResourceStrings.ResolveString(-971264450));
        // The loop keeps the Grid with the lowest column seen so far, so gridWithHScrollBarControl
        // ends up as the leftmost candidate.
        int minColumn = int.MaxValue;
        foreach (object child in this.gridWithDiffControl.Children)
        {
          Panel panel = child as Panel;
          if (panel != null)
          {
            // Only the first panel containing the vertical scroll bar type is taken; later panels
            // go on to the horizontal check.
            if (this.vscrollBarControl == null)
            {
              Grid verticalScrollBar = GetControl(this.verticalScrollBarTypeName, panel);
              if (verticalScrollBar != null)
              {
                this.vscrollBarControl = panel;
                this.gridColumn = Grid.GetColumn(this.vscrollBarControl);
                this.gridWithVScrollBarControl = FindFirstContainerGrid(verticalScrollBar);
                // With no containing grid, the panel stays recorded but the row and scroll bar
                // setup below is skipped.
                if (this.gridWithVScrollBarControl == null)
                  continue;
                // Prefers the child whose type matches the resource name; if none matches, the
                // first child chosen at index 0 is kept.
                for (int i = 0; i < this.gridWithVScrollBarControl.Children.Count; i++)
                {
                  UIElement element = this.gridWithVScrollBarControl.Children[i];
                  if (i == 0)
                    this.verticalScrollBar = element;
                  if (element.GetType().FullName == ResourceStrings.ResolveString(-971264292))
                  {
                    this.verticalScrollBar = this.gridWithVScrollBarControl.Children[i];
                    break;
                  }
                }
                // The Auto row is appended after the existing rows, and its index is stored so the
                // corner host lands below them. MaxWidth caps the column at 24 units.
                RowDefinition newRowDefinition = new RowDefinition();
                newRowDefinition.Height = new GridLength(0, GridUnitType.Auto);
                this.gridRow = this.gridWithVScrollBarControl.RowDefinitions.Count;
                this.gridWithVScrollBarControl.RowDefinitions.Add(newRowDefinition);
                this.gridWithVScrollBarControl.MaxWidth = 24;
                continue;
              }
            }

            // A panel that holds neither scroll bar becomes a candidate for
            // gridWithHScrollBarControl, but only if it is a Grid.
            if (this.hscrollBarControl == null && GetControl(ResourceStrings.ResolveString(-971264382), panel) != null)
              this.hscrollBarControl = panel;
            else
            {
              Grid grid = panel as Grid;
              if (grid != null)
              {
                int col = Grid.GetColumn(grid);
                if (col < minColumn)
                {
                  minColumn = col;
                  this.gridWithHScrollBarControl = grid;
                }
              }
            }
          }
        }

        int row = Grid.GetRow(this.diffControl);

        caption.AppendLine(ResourceStrings.ResolveString(-971264153));
        // Collapses sibling elements of one resource-named type, except the vertical scroll bar
        // panel and the chosen grid, so they do not show beside the overlay.
        for (int i = 0; i < this.gridWithDiffControl.Children.Count; i++)
        {
          UIElement element = this.gridWithDiffControl.Children[i];
          if (element.GetType().FullName == ResourceStrings.ResolveString(-971264229) &&
            element != this.vscrollBarControl && element != this.gridWithHScrollBarControl && Grid.GetColumn(element) == row)
            element.Visibility = Visibility.Collapsed;
        }

        caption.AppendLine(ResourceStrings.ResolveString(-971264033));
        // The host is only given its grid position here; it is added to the grid later, if
        // MoveScrollBars allows it.
        verticalScrollBarHolder = new CornerHost(CornerPanel);
        Grid.SetColumn(verticalScrollBarHolder, 0);
        Grid.SetRow(verticalScrollBarHolder, this.gridRow);

        caption.AppendLine(ResourceStrings.ResolveString(-971264055));
        if (verticalScrollBar != null)
        {
          // The handler is attached before collapsing, so any later attempt by the editor to show
          // the scroll bar is undone at once.
          verticalScrollBar.IsVisibleChanged += new DependencyPropertyChangedEventHandler(OnVerticalScrollBarVisibilityChanged);
          verticalScrollBar.Visibility = Visibility.Collapsed;
        }

        if (this.vscrollBarControl != null)
          this.vscrollBarControl.SizeChanged += new SizeChangedEventHandler(OnVScrollBarControlSizeChanged);

        caption.AppendLine(ResourceStrings.ResolveString(-971264027));
        this.dockPanel = new DockPanel();
        Grid.SetColumn(this.dockPanel, 0);
        Grid.SetRow(this.dockPanel, row);
        // Spans the columns left of the vertical scroll bar, so the overlay covers the text but
        // not the bar. For example, a gridColumn of 3 covers columns 0 to 2; when gridColumn is 0,
        // all columns are covered.
        Grid.SetColumnSpan(this.dockPanel, this.gridColumn > 0 ? this.gridColumn : this.gridWithDiffControl.ColumnDefinitions.Count);
        this.gridWithDiffControl.Children.Add(this.dockPanel);

        caption.AppendLine(ResourceStrings.ResolveString(-971264100));
        this.renderer = new WpfDiffRenderer();
        this.renderer.Background = System.Windows.Media.Brushes.Transparent;
        // Hit testing starts off so clicks reach the text view; the mouse handlers switch it on
        // only while a click has been handled.
        this.renderer.IsHitTestVisible = false;
        this.renderer.SizeChanged += new SizeChangedEventHandler(OnDiffRendererSizeChanged);
        this.renderer.Cursor = System.Windows.Input.Cursors.Arrow;
        this.renderer.Render += new RenderEventHandler(OnDiffRendererRender);

        caption.AppendLine(ResourceStrings.ResolveString(-971264079));
        this.canvasLeft = new Canvas();
        this.canvasLeft.Width = 0d;
        // The canvas is added first and docked left, and the renderer is added last so that it
        // fills the remaining space.
        DockPanel.SetDock(this.canvasLeft, Dock.Left);
        this.dockPanel.Children.Add(this.canvasLeft);
        this.dockPanel.Children.Add(this.renderer);

        caption.AppendLine(ResourceStrings.ResolveString(-971264088));
        // use IsHitTestVisible to pass mouse events to TextView when no differences under it
        this.renderer.MouseMove += new MouseEventHandler(diffControl_MouseMove);
        this.diffControl.MouseMove += new MouseEventHandler(diffControl_MouseMove);

        // One handler serves both down and up, telling them apart by ButtonState.
        this.diffControl.PreviewMouseDown += new MouseButtonEventHandler(this.diffControl_PreviewMouseDown);
        this.diffControl.PreviewMouseUp += new MouseButtonEventHandler(this.diffControl_PreviewMouseDown);
        if (this.gridWithHScrollBarControl != null)
        {
          this.gridWithHScrollBarControl.MouseMove += new MouseEventHandler(diffControl_MouseMove);
          this.gridWithHScrollBarControl.PreviewMouseDown += new MouseButtonEventHandler(this.diffControl_PreviewMouseDown);
          this.gridWithHScrollBarControl.PreviewMouseUp += new MouseButtonEventHandler(this.diffControl_PreviewMouseDown);
        }

        // Applies the initial placement of the scroll bars now that all the parts exist.
        UpdateScrollBarsAppearance();

        caption.AppendLine(ResourceStrings.ResolveString(-971264959));
        this.wpfTextView.ZoomLevelChanged += new EventHandler<ZoomLevelChangedEventArgs>(wpfTextView_ZoomLevelChanged);
        this.wpfTextView.Selection.SelectionChanged += Selection_SelectionChanged;
        // Set only after every step above has succeeded.
        _isInitialized = true;
      }
      catch (Exception e)
      {
        // MessageExceptions keep their own message; all other exceptions are wrapped so the
        // caption trail is kept.
        if (e is MessageException)
          throw;
        throw new InvalidOperationException(caption.ToString(), e);
      }
    }


    /// <summary>
    /// Copies the new zoom level to every WPF adapter in the units container so all panes stay at
    /// the same zoom, then repaints the overlay.
    /// </summary>
    void wpfTextView_ZoomLevelChanged(object sender, ZoomLevelChangedEventArgs e)
    {
      foreach (CompareUnit unit in (ServiceProvider.GetService(typeof(FileCompareControl)) as FileCompareControl).UnitsContainer)
        if (unit.Editor is VsWpfEditorAdapter)
          ((unit.Editor as VsWpfEditorAdapter).WpfTextView).ZoomLevel = e.NewZoomLevel;
      Redraw(true);
    }

    /// <summary>
    /// Invalidates while a selection exists, or when its size changes. A selection that collapses
    /// to empty still causes one repaint, but repeated empty selections cause none.
    /// </summary>
    void Selection_SelectionChanged(object sender, EventArgs e)
    {
      OnCaretPositionChanged();
      Rectangle rect = Selection;
      if (!rect.Size.IsEmpty || rect.Size != lastSelection.Size)
        (ServiceProvider.GetService(typeof(TextCompareControl)) as FileCompareControl).Invalidate(this);
      lastSelection = rect;
    }

    /// <summary>
    /// One-shot: the timer is stopped and disposed before the compare control is invalidated, so
    /// each burst of StartTimer calls ends in one repaint.
    /// </summary>
    void OnTimerTick(object sender, EventArgs e)
    {
      StopTimer();
      (ServiceProvider.GetService(typeof(TextCompareControl)) as FileCompareControl).Invalidate(this);
    }

    /// <summary>
    /// Full type names whose elements HideSelectionMargin collapses outright.
    /// </summary>
    static readonly string[] UnusedFrameworkElementTypes = new string[] {
      ResourceStrings.ResolveString(-971264928),
      ResourceStrings.ResolveString(-971264828),
      ResourceStrings.ResolveString(-971264846),
      ResourceStrings.ResolveString(-971264657),
      ResourceStrings.ResolveString(-971264570)
    };

    /// <summary>
    /// Starts from the base values and replaces only the encoding, taken from the buffer's text
    /// document when it has one; eol keeps the base value.
    /// </summary>
    public override void GetEncodingInfo(out System.Text.Encoding encoding, out string eol)
    {
      base.GetEncodingInfo(out encoding, out eol);
      ITextDocument doc;
      if (this.componentModel.GetService<ITextDocumentFactoryService>().TryGetTextDocument(this.wpfTextView.TextBuffer, out doc))
        encoding = doc.Encoding;
    }

    // Makes the scroll bar collapsed again whenever it becomes visible
    void OnVerticalScrollBarVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // Ignores hide transitions and the change caused by this handler's own collapse.
      if (this.ignoreScrollBarVisibility || !((Boolean)e.NewValue))
        return;

      this.ignoreScrollBarVisibility = true;
      try
      {
        ((UIElement)sender).Visibility = Visibility.Collapsed;
      }
      finally
      {
        this.ignoreScrollBarVisibility = false;
      }
    }

    /// <summary>
    /// Exceptions from subscribers are reported through HandleException instead of reaching the WPF
    /// render pass.
    /// </summary>
    void OnDiffRendererRender(object sender, RenderEventArgs e)
    {
      try
      {
        Render?.Invoke(this, e);
      }
      catch (Exception ex)
      {
        VsOperationFailedProvider.HandleException(ResourceStrings.ResolveString(-971264582), ex);
      }
    }

    public event RenderEventHandler Render;

    public IWpfTextView WpfTextView
    {
      get { return this.wpfTextView; }
    }

    void OnDiffRendererSizeChanged(object sender, SizeChangedEventArgs e)
    {
      StartTimer();
    }

    /// <summary>
    /// Only follows width changes while the bar sits on the left, which is when the canvas width is
    /// non-zero.
    /// </summary>
    void OnVScrollBarControlSizeChanged(object sender, SizeChangedEventArgs e)
    {
      if (canvasLeft.Width > 0)
        canvasLeft.Width = this.vscrollBarControl.ActualWidth;
    }

    /// <summary>
    /// Size in device pixels from the renderer's logical size; it is 100 by 100 until the renderer
    /// exists.
    /// </summary>
    protected override Size ClientSize
    {
      get
      {
        if (this.renderer == null)
          return new Size(100, 100);
        return new Size((int)VsUI.CodeCompareDpiHelper.LogicalToDeviceScaleX(this.renderer, this.renderer.ActualWidth),
          (int)VsUI.CodeCompareDpiHelper.LogicalToDeviceScaleY(this.renderer, this.renderer.ActualHeight));
      }
    }

    /// <summary>
    /// Combines the flags of the scroll bar panels that are found and visible.
    /// </summary>
    protected override ScrollBars VisibleScrollBars
    {
      get
      {
        ScrollBars visibleScrollBars = ScrollBars.None;
        if (this.vscrollBarControl != null && this.vscrollBarControl.Visibility == Visibility.Visible)
          visibleScrollBars |= ScrollBars.Vertical;
        if (this.hscrollBarControl != null && this.hscrollBarControl.Visibility == Visibility.Visible)
          visibleScrollBars |= ScrollBars.Horizontal;
        return visibleScrollBars;
      }
    }

    protected override bool IsVerticalScrollBarInChars
    {
      get { return this.WordWrap; }
    }

    protected override bool IsCaretChangedAfterModifications
    {
      get { return false; }
    }

    protected override Devart.Shell.Compare.IDiffPalette DiffPalette
    {
      get { return WpfDiffPalette.Instance; }
    }

    /// <summary>
    /// The immediately flag is not used; the renderer is only invalidated and WPF repaints it on
    /// its next render pass.
    /// </summary>
    public override void Redraw(bool immediately)
    {
      if (this.renderer != null)
        this.renderer.InvalidateVisual();
    }

    /// <summary>
    /// Applies the spans at once if a tagger exists. Otherwise it keeps the latest spans and waits
    /// for the tagger to be registered.
    /// </summary>
    public void SetDiffTags(ICollection<TextSpan> spans)
    {
      if (this.WpfTextView != null)
      {
        IDiffTagger diffTagger = DiffTagManager.GetDiffTagger(this.WpfTextView);
        if (diffTagger != null)
          diffTagger.SetTags(spans);
        else
        {
          tempSpans = spans;
          DiffTagManager.DiffTagerRegistered += new ParamEventHandler<ITextView>(OnDiffTagerRegistered);
        }
      }
    }

    /// <summary>
    /// Ignores registrations for other views; for this view it unsubscribes and replays the held
    /// spans through SetDiffTags.
    /// </summary>
    void OnDiffTagerRegistered(object sender, ParamEventArgs<ITextView> e)
    {
      if (e.Param == this.WpfTextView)
      {
        DiffTagManager.DiffTagerRegistered -= new ParamEventHandler<ITextView>(OnDiffTagerRegistered);
        if (tempSpans != null)
        {
          SetDiffTags(tempSpans);
          tempSpans = null;
        }
      }
    }

    /// <summary>
    /// Device pixels are converted to logical units before PointToScreen; Point.Empty is returned
    /// when the renderer is not in a presentation source.
    /// </summary>
    public override System.Drawing.Point ClientToScreen(System.Drawing.Point point)
    {
      if (this.renderer == null || PresentationSource.FromDependencyObject(this.renderer) == null)
        return Point.Empty;
      System.Windows.Point scprStart = new System.Windows.Point(VsUI.CodeCompareDpiHelper.DeviceToLogicalScaleX(this.renderer, point.X),
        VsUI.CodeCompareDpiHelper.DeviceToLogicalScaleY(this.renderer, point.Y));
      scprStart = this.renderer.PointToScreen(scprStart);
      return new Point((int)scprStart.X, (int)scprStart.Y);
    }

    /// <summary>
    /// Converts a device y to a text view coordinate by dividing by the zoom percentage and adding
    /// the viewport top. For example, y 40 at zoom 200 with viewport top 100 gives 120. The x of
    /// the result is always -1.
    /// </summary>
    public override System.Drawing.Point ClientToPos(int x, int y)
    {
      y = (int)(y * 100d / this.wpfTextView.ZoomLevel + this.wpfTextView.ViewportTop);
      ITextViewLine textViewLine = null;
      // A y of 0 maps to the first visible line; a y past the formatted lines falls back to the
      // last visible line.
      if (y == 0)
        textViewLine = this.wpfTextView.TextViewLines.FirstVisibleLine;
      else
      {
        textViewLine = this.wpfTextView.TextViewLines.GetTextViewLineContainingYCoordinate(y);
        if (textViewLine == null)
          textViewLine = this.wpfTextView.TextViewLines.LastVisibleLine;
      }

      return new Point(-1, this.wpfTextView.TextBuffer.CurrentSnapshot.GetLineNumberFromPosition(textViewLine.Start.Position));
    }

    /// <summary>
    /// An index out of range, or a missing view or snapshot, gives an empty string.
    /// </summary>
    public override string GetLine(int lineIndex)
    {
      if (this.WpfTextView != null)
      {
        ITextSnapshot snapshot = this.WpfTextView.TextSnapshot;
        if (snapshot != null && lineIndex >= 0 && lineIndex < snapshot.LineCount)
        {
          ITextSnapshotLine line = snapshot.GetLineFromLineNumber(lineIndex);
          if (line != null)
            return line.GetText();
        }
      }
      return string.Empty;
    }

    /// <summary>
    /// An index out of range, or a missing view or snapshot, gives 0.
    /// </summary>
    public override int GetLineLength(int lineIndex)
    {
      if (this.WpfTextView != null)
      {
        ITextSnapshot snapshot = this.WpfTextView.TextSnapshot;
        if (snapshot != null && lineIndex >= 0 && lineIndex < snapshot.LineCount)
        {
          ITextSnapshotLine line = snapshot.GetLineFromLineNumber(lineIndex);
          if (line != null)
            return line.Length;
        }
      }
      return 0;
    }

    /// <summary>
    /// Reverse of ClientToScreen: the screen point becomes renderer logical units, then device
    /// pixels.
    /// </summary>
    public override System.Drawing.Point ScreenToClient(System.Drawing.Point point)
    {
      if (PresentationSource.FromDependencyObject(this.renderer) == null)
        return Point.Empty;
      System.Windows.Point scprStart = new System.Windows.Point(point.X, point.Y);
      scprStart = this.renderer.PointFromScreen(scprStart);
      return new Point((int)VsUI.CodeCompareDpiHelper.LogicalToDeviceScaleX(this.renderer, scprStart.X), (int)VsUI.CodeCompareDpiHelper.LogicalToDeviceScaleY(this.renderer, scprStart.Y));
    }

    /// <summary>
    /// Skipped while the view is in layout; an InvalidOperationException from the base call is
    /// swallowed.
    /// </summary>
    public override void SetScrollPosition(bool vertical, int position)
    {
      if (!this.WpfTextView.InLayout)
      {
        try { base.SetScrollPosition(vertical, position); }
        catch (System.InvalidOperationException) { }
      }
    }

    /// <summary>
    /// The logical line height is scaled by zoom and then converted to device pixels.
    /// </summary>
    public override double GetLineHeight()
    {
      return VsUI.CodeCompareDpiHelper.LogicalToDeviceScaleY(this.renderer, this.wpfTextView.LineHeight * this.wpfTextView.ZoomLevel / 100d);
    }

    public override void OnChangeCaretLine(IVsTextView pView, int iNewLine, int iOldLine)
    {
      StartTimer();
    }

    public override ISpanTracker GetSpanTracker()
    {
      if (spanTracker == null)
        spanTracker = new Devart.Shell.Utils.SpanTracker();
      return spanTracker;
    }

    /// <summary>
    /// Returns a y in device pixels measured from the top of the text view's visual element.
    /// diffControlOffset is that element's offset inside the grid and is subtracted at the end.
    /// </summary>
    protected override int GetPointOfLineColumn(IVsTextView textView, int line, int column, POINT[] ppt)
    {
      if (this.gridWithDiffControl == null)
        return VSConstants.S_OK;

      System.Windows.UIElement ownerElement = this.gridWithDiffControl;
      int diffControlOffset = (int)VsUI.CodeCompareDpiHelper.LogicalToDeviceScaleY(ownerElement, this.wpfTextView.VisualElement.TransformToAncestor(ownerElement).Transform(new System.Windows.Point(0, 0)).Y);

      bool onScreen = false;
      // Without word wrap, onScreen is set when the line lies before the first or after the last
      // visible line; those lines are placed through the scroll map.
      if (!WordWrap)
      {
        int firstLineNumberOnScreen = this.wpfTextView.TextSnapshot.GetLineNumberFromPosition(this.wpfTextView.TextViewLines.FirstVisibleLine.Start);
        if (line < firstLineNumberOnScreen)
          onScreen = true;
        else
        {
          int lastLineNumberOnScreen = this.wpfTextView.TextSnapshot.GetLineNumberFromPosition(this.wpfTextView.TextViewLines.LastVisibleLine.End);
          if (line > lastLineNumberOnScreen)
            onScreen = true;
        }
      }
      if (onScreen)
      {
        if (this.scrollMap == null)
        {
          IScrollMapFactoryService service = (ServiceProvider.GetService(typeof(SComponentModel)) as IComponentModel).GetService<IScrollMapFactoryService>();
          this.scrollMap = service.Create(this.wpfTextView, false);
        }
        if (this.scrollMap != null)
        {
          if (ppt == null || ppt.Length == 0)
            return VSConstants.E_INVALIDARG;
          VirtualSnapshotPoint virtualSnapshotPoint;
          if (!TryGetVirtualSnapshotPoint(this.wpfTextView.TextSnapshot, line, column, out virtualSnapshotPoint))
            return VSConstants.E_INVALIDARG;
          int startRow;
          int startColumn;
          int endRow;
          int endColumn;
          GetScrollInfo(true, out startRow, out endRow, out startColumn, out endColumn);
          double dLinePos = this.scrollMap.GetCoordinateAtBufferPosition(virtualSnapshotPoint.Position);
          double dTextViewLineHeight = this.GetLineHeight();
          double dLogicalTop = (this.wpfTextView.TextViewLines.FirstVisibleLine.Top - this.wpfTextView.ViewportTop) * this.wpfTextView.ZoomLevel / 100d;
          ppt[0].x = 0;
          // For example, with dLinePos 50.3 and startColumn 40 the floor is 10. With a line height
          // of 16 that gives 160, a logical top of -4 gives 156, and after subtracting 1 and an
          // offset of 20 the result is 135.
          ppt[0].y = (int)(Math.Floor(dLinePos - startColumn) * dTextViewLineHeight + dLogicalTop) - 1 - diffControlOffset;
          return VSConstants.S_OK;
        }
      }

      // Any other line uses the base position, shifted up by the same offset plus one.
      int hr = base.GetPointOfLineColumn(textView, line, column, ppt);
      if (hr == VSConstants.S_OK)
        ppt[0].y -= diffControlOffset + 1;
      return hr;
    }

    /// <summary>
    /// With word wrap, the height runs from the top of the first visible line to the bottom of the
    /// last formatted line, scaled by zoom.
    /// </summary>
    protected override System.Drawing.Point CalculateLastLinePositionInternal()
    {
      if (this.WordWrap)
      {
        double logicalLastLineEnd = this.wpfTextView.TextViewLines.WpfTextViewLines[this.wpfTextView.TextViewLines.WpfTextViewLines.Count - 1].Bottom - this.wpfTextView.TextViewLines.FirstVisibleLine.Top;
        logicalLastLineEnd *= this.wpfTextView.ZoomLevel / 100d;
        return new Point(0, (int)logicalLastLineEnd);
      }
      return base.CalculateLastLinePositionInternal();
    }

    /// <summary>
    /// Two steps: show or remove the corner host under the vertical scroll bar, then put the
    /// vertical scroll bar panel on the left or right.
    /// </summary>
    protected override void UpdateScrollBarsAppearance()
    {
      if (this.gridWithDiffControl == null)
        return;
      if (gridWithVScrollBarControl != null && this.verticalScrollBarHolder != null)
      {
        if (MoveScrollBars)
        {
          if (!this.gridWithVScrollBarControl.Children.Contains(this.verticalScrollBarHolder))
            gridWithVScrollBarControl.Children.Add(this.verticalScrollBarHolder);
          // The width is the system scroll bar width converted from device pixels to logical
          // units.
          this.verticalScrollBarHolder.Width = VsUI.CodeCompareDpiHelper.DeviceToLogicalScaleX(this.gridWithDiffControl, UnsafeNativeMethods.GetSystemMetrics(SM_CXVSCROLL));
          this.verticalScrollBarHolder.Height = VsUI.CodeCompareDpiHelper.DeviceToLogicalScaleY(this.gridWithDiffControl, GetCornerControlsHeight());
        }
        else if (this.gridWithVScrollBarControl.Children.Contains(this.verticalScrollBarHolder))
          this.gridWithVScrollBarControl.Children.Remove(this.verticalScrollBarHolder);
      }
      if (this.vscrollBarControl != null && this.gridWithHScrollBarControl != null)
      {
        if (IsVerticalLeftScrollBar && this.MoveScrollBars)
        {
          // Moving left: every child of the left grid shifts one column right, and a column is
          // added when a child is in the last one. For example, a child in column 1 of a 2-column
          // grid gets a third column and moves to column 2. The bar then takes column 0.
          if (this.gridWithDiffControl.Children.Contains(this.vscrollBarControl))
          {
            this.gridWithDiffControl.Children.Remove(this.vscrollBarControl);
            Grid.SetColumn(this.vscrollBarControl, 0);
            foreach (UIElement element in this.gridWithHScrollBarControl.Children)
            {
              int column = Grid.GetColumn(element);
              if (column + 1 == this.gridWithHScrollBarControl.ColumnDefinitions.Count)
                this.gridWithHScrollBarControl.ColumnDefinitions.Add(new ColumnDefinition());
              Grid.SetColumn(element, column + 1);
            }
            this.canvasLeft.Width = this.vscrollBarControl.ActualWidth;
            this.gridWithHScrollBarControl.Children.Add(this.vscrollBarControl);
          }
        }
        else
        {
          // Moving back: the children shift one column left, the spacer shrinks to zero, and the
          // panel returns to its stored column in the diff grid.
          if (!this.gridWithDiffControl.Children.Contains(this.vscrollBarControl))
          {
            this.gridWithHScrollBarControl.Children.Remove(this.vscrollBarControl);
            this.canvasLeft.Width = 0;
            Grid.SetColumn(this.vscrollBarControl, 0);
            foreach (UIElement element in this.gridWithHScrollBarControl.Children)
            {
              int column = Grid.GetColumn(element);
              Grid.SetColumn(element, column - 1);
            }
            Grid.SetColumn(this.vscrollBarControl, this.gridColumn);
            this.gridWithDiffControl.Children.Add(this.vscrollBarControl);
          }
        }
      }
    }

    /// <summary>
    /// Left empty, so no window procedure is hooked for this adapter.
    /// </summary>
    protected override void SetupWndProc() { }

    /// <summary>
    /// The base Dispose runs in finally, so it runs even if unhooking throws. The text view
    /// reference is cleared last.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (_disposed)
        return;
      try
      {
        DiffTagManager.DiffTagerRegistered -= OnDiffTagerRegistered;

        if (this.verticalScrollBar != null)
          this.verticalScrollBar.IsVisibleChanged -= OnVerticalScrollBarVisibilityChanged;
        if (this.vscrollBarControl != null)
          this.vscrollBarControl.SizeChanged -= new SizeChangedEventHandler(OnVScrollBarControlSizeChanged);

        this.wpfTextView.ZoomLevelChanged -= wpfTextView_ZoomLevelChanged;
        this.wpfTextView.Selection.SelectionChanged -= Selection_SelectionChanged;

        if (this.renderer != null)
        {
          this.renderer.MouseMove -= diffControl_MouseMove;
          this.renderer.SizeChanged -= new SizeChangedEventHandler(OnDiffRendererSizeChanged);
          this.renderer.Render -= OnDiffRendererRender;
        }
        if (this.diffControl != null)
        {
          this.diffControl.MouseMove -= diffControl_MouseMove;
          this.diffControl.PreviewMouseDown -= this.diffControl_PreviewMouseDown;
          this.diffControl.PreviewMouseUp -= this.diffControl_PreviewMouseDown;
        }

        if (this.gridWithHScrollBarControl != null)
        {
          this.gridWithHScrollBarControl.MouseMove -= diffControl_MouseMove;
          this.gridWithHScrollBarControl.PreviewMouseDown -= this.diffControl_PreviewMouseDown;
          this.gridWithHScrollBarControl.PreviewMouseUp -= this.diffControl_PreviewMouseDown;
        }

        StopTimer();

        if (this.gridWithVScrollBarControl != null)
        {
          if (this.gridWithVScrollBarControl.Children.Contains(this.verticalScrollBarHolder))
            this.gridWithVScrollBarControl.Children.Remove(this.verticalScrollBarHolder);
          this.gridWithVScrollBarControl = null;
        }
        if (this.verticalScrollBarHolder != null)
        {
          this.verticalScrollBarHolder.Dispose();
          this.verticalScrollBarHolder = null;
        }
        this.wpfTextView = null;
      }
      finally
      {
        base.Dispose(disposing);
      }
    }

    /// <summary>
    /// Reports a move at the current screen position, then turns off hit testing on the renderer so
    /// later events pass through to the text view.
    /// </summary>
    void diffControl_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
    {
      OnMouseAction(new TextMouseEventArgs(TextMouseAction.MouseMove, System.Windows.Forms.Control.MouseButtons, false,
        System.Windows.Forms.Control.MousePosition.X, System.Windows.Forms.Control.MousePosition.Y));
      this.renderer.IsHitTestVisible = false;
    }

    /// <summary>
    /// Handled is reset first, so only OnMouseAction's result can consume a press. Buttons other
    /// than left and right are ignored.
    /// </summary>
    void diffControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      e.Handled = false;

      if (e.ChangedButton != MouseButton.Left && e.ChangedButton != MouseButton.Right)
        return;

      // A double click is always reported as a left-button double click.
      if (e.ClickCount == 2)
      {
        OnMouseAction(new TextMouseEventArgs(TextMouseAction.MouseDoubleClick, System.Windows.Forms.MouseButtons.Left, false,
          winforms.Control.MousePosition.X, winforms.Control.MousePosition.Y));
        return;
      }

      if (e.ButtonState == MouseButtonState.Pressed)
      {
        if (e.ChangedButton == MouseButton.Left)
          e.Handled = OnMouseAction(new TextMouseEventArgs(
            TextMouseAction.MouseDown, System.Windows.Forms.MouseButtons.Left, false,
            winforms.Control.MousePosition.X, winforms.Control.MousePosition.Y));
        else
          e.Handled = OnMouseAction(new TextMouseEventArgs(
            TextMouseAction.MouseDown, System.Windows.Forms.MouseButtons.Right, false,
            winforms.Control.MousePosition.X, winforms.Control.MousePosition.Y));
        // While a press has been handled, the renderer receives hit tests; the next mouse move
        // turns them off again.
        this.renderer.IsHitTestVisible = e.Handled;
      }
      else if (e.ButtonState == MouseButtonState.Released)
      {
        if (e.ChangedButton == MouseButton.Left)
          OnMouseAction(new TextMouseEventArgs(
            TextMouseAction.MouseUp, System.Windows.Forms.MouseButtons.Left, false,
            winforms.Control.MousePosition.X, winforms.Control.MousePosition.Y));
        else
          OnMouseAction(new TextMouseEventArgs(
            TextMouseAction.MouseUp, System.Windows.Forms.MouseButtons.Right, false,
            winforms.Control.MousePosition.X, winforms.Control.MousePosition.Y));
      }
    }

    /// <summary>
    /// Depth-first search by exact full type name over nested panels; the panel itself is checked
    /// before its children, and only a Grid can match.
    /// </summary>
    Grid GetControl(string type, Panel panel)
    {
      Grid grid = panel as Grid;
      if (grid != null && grid.GetType().FullName == type)
        return grid;

      foreach (UIElement child in panel.Children)
      {
        Panel childPanel = child as Panel;
        if (childPanel != null)
        {
          Grid resultControl = GetControl(type, childPanel);
          if (resultControl != null)
            return resultControl;
        }
      }

      return null;
    }

    /// <summary>
    /// Follows the logical Parent chain up from the panel and returns the first Grid. It gives null
    /// as soon as a parent is not a Panel.
    /// </summary>
    Grid FindFirstContainerGrid(Panel panel)
    {
      while (panel.Parent is Panel)
      {
        Grid grid1 = panel.Parent as Grid;
        if (grid1 != null)
          return grid1;
        panel = (Panel)panel.Parent;
      }

      return null;
    }

    /// <summary>
    /// Walks the visual tree recursively. An element is collapsed if its type is listed, or if its
    /// full name starts with neither resource prefix. A collapsed element's subtree is not visited,
    /// and children that are not UIElements are still searched.
    /// </summary>
    void HideSelectionMargin(DependencyObject dependencyObject)
    {
      int childrenCount = VisualTreeHelper.GetChildrenCount(dependencyObject);
      for (int i = 0; i < childrenCount; i++)
      {
        DependencyObject childObject = VisualTreeHelper.GetChild(dependencyObject, i);
        string fullName = childObject.GetType().FullName;
        UIElement uiElement = childObject as UIElement;
        if (uiElement != null)
        {
          if (Array.IndexOf(UnusedFrameworkElementTypes, fullName) >= 0
            || (fullName.IndexOf(ResourceStrings.ResolveString(-971265456)) != 0 && fullName.IndexOf(ResourceStrings.ResolveString(-971265422)) != 0))
          {
            uiElement.Visibility = Visibility.Collapsed;
            continue;
          }
        }
        HideSelectionMargin(childObject);
      }
    }

    /// <summary>
    /// Each call restarts the 100 ms interval, so a burst of calls produces one tick 100 ms after
    /// the last call.
    /// </summary>
    void StartTimer()
    {
      if (this.invalidateTimer == null)
      {
        this.invalidateTimer = new Timer();
        this.invalidateTimer.Interval = 100;
        this.invalidateTimer.Tick += new EventHandler(OnTimerTick);
      }
      else
        this.invalidateTimer.Stop();
      this.invalidateTimer.Start();
    }

    /// <summary>
    /// Disposes the timer and clears the field; the next StartTimer creates a new one.
    /// </summary>
    void StopTimer()
    {
      if (this.invalidateTimer != null)
      {
        this.invalidateTimer.Stop();
        this.invalidateTimer.Tick -= new EventHandler(OnTimerTick);
        this.invalidateTimer.Dispose();
        this.invalidateTimer = null;
      }
    }

    /// <summary>
    /// Rejects a negative line, a line at or past LineCount, and a negative column. A column past
    /// the end of the line is passed as is to the VirtualSnapshotPoint constructor.
    /// </summary>
    bool TryGetVirtualSnapshotPoint(ITextSnapshot snapshot, int line, int column, out VirtualSnapshotPoint point)
    {
      if (line < 0 || line >= snapshot.LineCount || column < 0)
      {
        point = default(VirtualSnapshotPoint);
        return false;
      }
      point = new VirtualSnapshotPoint(snapshot.GetLineFromLineNumber(line), column);
      return true;
    }

    /// <summary>
    /// Hosts a Windows Forms control inside the WPF visual tree.
    /// </summary>
    sealed class CornerHost : HwndHost
    {
      private readonly winforms.Control content;
      public CornerHost(winforms.Control content)
      {
        this.content = content;
      }
      /// <summary>
      /// Makes the WinForms control's window a child of the host window and returns its handle as
      /// the hosted window.
      /// </summary>
      protected override HandleRef BuildWindowCore(HandleRef hwndParent)
      {
        UnsafeNativeMethods.SetParent(this.content.Handle, hwndParent.Handle);
        return new HandleRef(this, this.content.Handle);
      }

      /// <summary>
      /// Does not destroy the hosted window; the WinForms control keeps its own handle.
      /// </summary>
      protected override void DestroyWindowCore(HandleRef hwnd)
      {
      }
    }
  }
}
