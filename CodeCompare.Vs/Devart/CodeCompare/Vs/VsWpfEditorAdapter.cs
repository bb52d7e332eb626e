/*
 * Wraps a Visual Studio WPF text view so the compare view can draw diff highlighting over it and
 * react to its mouse, selection and zoom events. The constructor gets the IWpfTextView from the
 * legacy text view and walks up to the Grid that hosts it. It hides margin elements by their
 * runtime type names and finds the scroll bar panels, the splitter and the leftmost glyph grid. It
 * then lays a transparent RenderCanvas over the editor row and re-raises that canvas's Render
 * event to subscribers. Mouse, size, zoom and selection handlers feed OnMouseAction and a deferred
 * invalidation timer, and Dispose unhooks the handlers the constructor attached.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text.Formatting;

using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Devart.Shell.Utils;
using VsUI;
using Devart.Common;

using Panel = System.Windows.Controls.Panel;
using Control = System.Windows.Forms.Control;
using ScrollBars = System.Windows.Forms.ScrollBars;

namespace Devart.CodeCompare.Vs
{
  /// <summary>
  /// Editor adapter for WPF-based editors.
  /// </summary>
  public sealed class VsWpfEditorAdapter : VsEditorAdapter, IDiffRendererSupport, IDiffTagsSupport
  {
    /// <summary>
    /// HideThirdPartyElements hides any element whose type full name starts with neither this
    /// prefix nor VsTypePrefix.
    /// </summary>
    private const string SystemPrefix = "System.";
    private const string VsTypePrefix = "Microsoft.VisualStudio.";
    /// <summary>
    /// Holds the full type name of the vertical scroll bar container grid. The constructor assigns
    /// it because the namespace of that type depends on the host version it detects.
    /// </summary>
    private string VerticalScrollBarContainerMargin = string.Empty;
    /// <summary>
    /// These type names are compared exactly against GetType().FullName of elements in the editor's
    /// visual and logical trees.
    /// </summary>
    private const string ContainerMarginType = "Microsoft.VisualStudio.Text.Utilities.ContainerMargin";
    private const string HorizontalScrollBarContainerMargin = "Microsoft.VisualStudio.Text.Editor.Implementation.HorizontalScrollBarContainerMargin";
    private const string VerticalSplitterBarContainerMargin = "Microsoft.VisualStudio.Editor.Implementation.VerticalSplitterMargin";

    /// <summary>
    /// Comes from the SComponentModel service and supplies both the editor adapters factory and the
    /// text document factory.
    /// </summary>
    private readonly IComponentModel _componentModel;
    /// <summary>
    /// Wraps the WinForms CornerPanel. UpdateScrollBarsAppearance adds it to the right grid only
    /// while MoveScrollBars is set.
    /// </summary>
    private HwndHost _cornerHost;
    private IWpfTextView _wpfTextView;
    private RenderCanvas _renderCanvas;
    /// <summary>
    /// The main grid column the vertical scroll bar panel started in, used to put the panel back
    /// when it returns from the glyph grid.
    /// </summary>
    private int _verticalScrollBarColumn;
    /// <summary>
    /// Index of the Auto-height row the constructor appends to _rightGrid; the corner host is
    /// placed in that row.
    /// </summary>
    private int _corenerHostRow;
    private Grid _mainGrid;
    private FrameworkElement _editorElement;
    private Grid _glyphGrid;
    private Panel _verticalScrollBarPanel;
    private Grid _rightGrid;
    private Panel _horizontalScrollBarPanel;
    private UIElement _splitterControl;
    /// <summary>
    /// Overlays the editor row and holds the zero-width left spacer plus the render canvas that
    /// fills the remaining width.
    /// </summary>
    private DockPanel _canvasHost;
    /// <summary>
    /// Kept at zero width until the vertical scroll bar moves to the left, then set to the scroll
    /// bar width so the render canvas starts to its right.
    /// </summary>
    private Canvas _leftFakeCanvas;
    /// <summary>
    /// Created lazily in GetPointOfLineColumn and reused for lines that lie outside the current
    /// text layout.
    /// </summary>
    private IScrollMap _scrollMap;
    private System.Windows.Forms.Timer _deferInvalidateTimer;
    /// <summary>
    /// Last selection seen by Selection_SelectionChanged, so a change from a selection to an empty
    /// one still triggers a repaint.
    /// </summary>
    private System.Drawing.Rectangle _lastSelectionRect;
    /// <summary>
    /// Reentrancy guard that stops the splitter visibility handler from reacting to its own change.
    /// </summary>
    private bool _splitterVisibilityChanging;
    /// <summary>
    /// Spans waiting for the diff tagger of this view to register; SetDiffTags stores them and
    /// DiffTagManager_DiffTagerRegistered applies them.
    /// </summary>
    private ICollection<Devart.Shell.TextSpan> _pendingDiffSpans;
    private ISpanTracker _spanTracker;

    public event RenderEventHandler Render;

    public VsWpfEditorAdapter(IServiceProvider serviceProvider, IVsWindowFrame docFrame)
      : base(serviceProvider, docFrame)
    {
      // Picks the scroll bar container type name that matches the detected major version, 16 or
      // higher versus lower.
      if (VsUtils.GetVSVersion() >= 16)
      {
        VerticalScrollBarContainerMargin = "Microsoft.VisualStudio.Text.OverviewMargin.Implementation.VerticalScrollBarContainerMargin";
      }
      else
      {
        VerticalScrollBarContainerMargin = "Microsoft.VisualStudio.Text.Editor.Implementation.VerticalScrollBarContainerMargin";
      }
      // https://docs.microsoft.com/en-us/visualstudio/extensibility/walkthrough-highlighting-text-in-the-editor-viewport
      // https://docs.microsoft.com/en-us/visualstudio/extensibility/how-to-use-adornments-to-customize-text-view-rendering
      var log = new StringBuilder();
      try
      {
        log.AppendLine("Get component model");
        // If the service is missing, the "as" cast yields null and the next call throws; the outer
        // catch then wraps that failure with the step log.
        _componentModel = serviceProvider.GetService(typeof(SComponentModel)) as IComponentModel;
        log.AppendLine("Get factory service");
        var svc = _componentModel.GetService<IVsEditorAdaptersFactoryService>();
        // A failure inside the adapter call becomes a MessageException, which the outer catch
        // rethrows unchanged instead of wrapping it with the log.
        try
        {
          log.AppendLine("Get text view");
          _wpfTextView = svc.GetWpfTextView(this.TextView);
        }
        catch
        {
          throw new MessageException("IWpfTextView getting failed");
        }
        if (_wpfTextView == null)
          throw new MessageException("IWpfTextView is null");

        log.AppendLine("Get visual element");

        _editorElement = _wpfTextView.VisualElement;
        if (_editorElement == null)
          throw new NotSupportedEditorException("Editor element was not found.");

        // Climbs at most three visual parents and stops at the first Grid or at the root. If no
        // Grid is found in those steps, setup fails as an unsupported editor.
        DependencyObject element = _editorElement;
        for (int i = 0; i < 3; i++)
        {
          DependencyObject parent = VisualTreeHelper.GetParent(element);
          _mainGrid = parent as Grid;
          if (_mainGrid != null || parent == null)
            break;
          element = parent;
        }
        if (_mainGrid == null)
          throw new NotSupportedEditorException("Editor grid was not found.");

        log.AppendLine("Hide third-party elements");
        // Runs before the main grid children are classified, so hidden elements are already hidden
        // when the scroll bar and glyph panels are searched.
        HideThirdPartyElements(_mainGrid);

        log.AppendLine("Traverse main grid children");
        // Starts at int.MaxValue so the first Grid child wins. With Grid children at columns 2 and
        // 0, the one at column 0 becomes _glyphGrid.
        int minGlyphColumn = int.MaxValue;
        foreach (UIElement child in _mainGrid.Children)
        {
          Panel panel = (child as Panel);
          if (panel == null)
            continue;

          // Only the first panel that contains the vertical scroll bar container grid is taken;
          // later matches fall through to the other checks.
          if (_verticalScrollBarPanel == null)
          {
            Grid vScrollBarContainerGrid = FindGrid(VerticalScrollBarContainerMargin, panel);
            if (vScrollBarContainerGrid != null)
            {
              _verticalScrollBarPanel = panel;
              _verticalScrollBarColumn = Grid.GetColumn(_verticalScrollBarPanel);
              // If the container grid has no Grid among its Panel ancestors, the scroll bar panel
              // is still kept, but no splitter or corner row is set up.
              _rightGrid = FindParentGrid(vScrollBarContainerGrid);
              if (_rightGrid == null)
                continue;

              // The first child of the right grid is the default splitter. A child whose type is
              // the vertical splitter margin replaces it and ends the search.
              for (int i = 0; i < _rightGrid.Children.Count; i++)
              {
                UIElement rootElement = _rightGrid.Children[i];
                if (i == 0)
                {
                  _splitterControl = rootElement;
                }
                if (rootElement.GetType().FullName == VerticalSplitterBarContainerMargin)
                {
                  _splitterControl = _rightGrid.Children[i];
                  break;
                }
              }

              // The new row's index equals the old row count. With three rows already present, the
              // corner host goes into row 3.
              var rowDefinition = new RowDefinition();
              rowDefinition.Height = new GridLength(0, GridUnitType.Auto);
              _corenerHostRow = _rightGrid.RowDefinitions.Count;
              _rightGrid.RowDefinitions.Add(rowDefinition);
              _rightGrid.MaxWidth = 24;
              continue;
            }
          }
          // The horizontal scroll bar panel is the first panel containing a grid of the horizontal
          // container type; a panel already taken as the vertical one never reaches this test.
          if (_horizontalScrollBarPanel == null && FindGrid(HorizontalScrollBarContainerMargin, panel) != null)
          {
            _horizontalScrollBarPanel = panel;
            continue;
          }

          // The remaining Grid children are glyph grid candidates; other panels are skipped.
          Grid glyphGrid = (child as Grid);
          if (glyphGrid == null)
            continue;
          int childColumn = Grid.GetColumn(glyphGrid);
          if (childColumn < minGlyphColumn)
          {
            minGlyphColumn = childColumn;
            _glyphGrid = glyphGrid;
          }
        }

        // editorViewColumn holds the editor element's grid row. It is compared with each container
        // margin's column and later sets the canvas host's row.
        int editorViewColumn = Grid.GetRow(_editorElement);
        log.AppendLine("Hide container margin");
        for (int i = 0; i < _mainGrid.Children.Count; i++)
        {
          UIElement child = _mainGrid.Children[i];
          // Hides container margins in that column, except the scroll bar panel and the glyph
          // grid, which the adapter keeps and moves.
          if (child.GetType().FullName == ContainerMarginType
            && child != _verticalScrollBarPanel
            && child != _glyphGrid
            && Grid.GetColumn(child) == editorViewColumn)
          {
            child.Visibility = Visibility.Hidden; // Hide left container margin
          }
        }

        log.AppendLine("Add corner host");
        // Created here but not yet parented; UpdateScrollBarsAppearance inserts it into the right
        // grid.
        _cornerHost = new VsHwndHost(CornerPanel);

        Grid.SetColumn(_cornerHost, 0);
        Grid.SetRow(_cornerHost, _corenerHostRow);

        log.AppendLine("Hide splitter");

        // Subscribes before hiding so that any later attempt to show the splitter is undone by
        // EditorSplitter_IsVisibleChanged.
        if (_splitterControl != null)
        {
          _splitterControl.IsVisibleChanged += EditorSplitter_IsVisibleChanged;
          _splitterControl.Visibility = Visibility.Hidden;
        }

        if (_verticalScrollBarPanel != null)
        {
          _verticalScrollBarPanel.SizeChanged += VerticalScrollBarPanel_SizeChanged;
        }

        log.AppendLine("Create canvas host");

        // The host spans from column 0 up to the vertical scroll bar column, or every column when
        // that column is 0. With the scroll bar at column 3, it covers columns 0 to 2.
        _canvasHost = new DockPanel();
        Grid.SetColumn(_canvasHost, 0);
        Grid.SetRow(_canvasHost, editorViewColumn);
        Grid.SetColumnSpan(_canvasHost, _verticalScrollBarColumn > 0 ? _verticalScrollBarColumn : _mainGrid.ColumnDefinitions.Count);
        _mainGrid.Children.Add(_canvasHost);

        log.AppendLine("Create render canvas");

        // Hit testing starts off so clicks pass to the editor. Element_PreviewMouseAction turns it
        // on only when a mouse down is handled, and Element_MouseMove turns it off again.
        _renderCanvas = new RenderCanvas();
        _renderCanvas.Background = System.Windows.Media.Brushes.Transparent;
        _renderCanvas.IsHitTestVisible = false;
        _renderCanvas.SizeChanged += RenderCanvas_SizeChanged;
        _renderCanvas.Cursor = System.Windows.Input.Cursors.Arrow;
        _renderCanvas.Render += RenderCanvas_Render;

        log.AppendLine("Create fake canvas");

        _leftFakeCanvas = new Canvas();
        _leftFakeCanvas.Width = 0;
        DockPanel.SetDock(_leftFakeCanvas, Dock.Left);

        // Order matters in a DockPanel: the left-docked spacer comes first and the render canvas
        // is added last, so it fills the remaining space.
        _canvasHost.Children.Add(_leftFakeCanvas);
        _canvasHost.Children.Add(_renderCanvas);

        log.AppendLine("Subscribe events");

        // The canvas, the editor element and the glyph grid share the same handlers, so mouse
        // input over any of them reaches OnMouseAction.
        _renderCanvas.MouseMove += new System.Windows.Input.MouseEventHandler(this.Element_MouseMove);
        _editorElement.MouseMove += new System.Windows.Input.MouseEventHandler(this.Element_MouseMove);
        _editorElement.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(this.Element_PreviewMouseAction);
        _editorElement.PreviewMouseUp += new System.Windows.Input.MouseButtonEventHandler(this.Element_PreviewMouseAction);
        if (_glyphGrid != null)
        {
          _glyphGrid.MouseMove += new System.Windows.Input.MouseEventHandler(this.Element_MouseMove);
          _glyphGrid.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(this.Element_PreviewMouseAction);
          _glyphGrid.PreviewMouseUp += new System.Windows.Input.MouseButtonEventHandler(this.Element_PreviewMouseAction);
        }

        // Runs after the fake canvas exists, because moving the scroll bar to the left writes
        // _leftFakeCanvas.Width.
        UpdateScrollBarsAppearance();

        log.AppendLine("Subscribe text view events");

        _wpfTextView.ZoomLevelChanged += this.TextView_ZoomLevelChanged;
        _wpfTextView.Selection.SelectionChanged += this.Selection_SelectionChanged;

        _isInitialized = true;
      }
      catch (Exception E)
      {
        if (E is MessageException)
          throw;
        throw new InvalidOperationException(log.ToString(), E);
      }
    }

    /// <summary>
    /// Hosts an existing WinForms control in WPF by reparenting its window handle instead of
    /// creating a new window.
    /// </summary>
    private class VsHwndHost : HwndHost
    {
      private readonly System.Windows.Forms.Control _control;

      public VsHwndHost(System.Windows.Forms.Control control)
        : base()
      {
        _control = control;
      }

      protected override HandleRef BuildWindowCore(HandleRef hwndParent)
      {
        UnsafeNativeMethods.SetParent(_control.Handle, hwndParent.Handle);
        return new HandleRef(this, _control.Handle);
      }

      /// <summary>
      /// Left empty, so destroying the host does not destroy the WinForms control's window.
      /// </summary>
      protected override void DestroyWindowCore(HandleRef hwnd)
      {
      }
    }

    /// <summary>
    /// The end-of-line value always comes from the base; the encoding is replaced only when the
    /// buffer has an associated text document.
    /// </summary>
    public override void GetEncodingInfo(out Encoding encoding, out string eol)
    {
      base.GetEncodingInfo(out encoding, out eol);
      ITextDocument document;
      if (_componentModel.GetService<ITextDocumentFactoryService>().TryGetTextDocument(_wpfTextView.TextBuffer, out document))
        encoding = document.Encoding;
    }

    /// <summary>
    /// A one-shot handler that unsubscribes once the tagger for this view registers, then applies
    /// any spans that were stored while no tagger existed.
    /// </summary>
    private void DiffTagManager_DiffTagerRegistered(object sender, Devart.Common.ParamEventArgs<ITextView> e)
    {
      if (e.Param == this.WpfTextView)
      {
        DiffTagManager.DiffTagerRegistered -= DiffTagManager_DiffTagerRegistered;
        if (_pendingDiffSpans != null)
        {
          this.SetDiffTags(_pendingDiffSpans);
          _pendingDiffSpans = null;
        }
      }
    }

    /// <summary>
    /// Exceptions from subscribers are reported here rather than left to escape from the WPF render
    /// callback.
    /// </summary>
    private void RenderCanvas_Render(object sender, RenderEventArgs e)
    {
      try
      {
        Render?.Invoke(this, e);
      }
      catch (Exception Ex)
      {
        VsOperationFailedProvider.HandleException("RenderCanvas_Render", Ex);
      }
    }

    /// <summary>
    /// Size changes restart the 100 ms timer, so a burst of resizes leads to one invalidation.
    /// </summary>
    private void RenderCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      this.StartDeferInvalidateTimer();
    }

    /// <summary>
    /// A positive spacer width means the scroll bar sits on the left, so the spacer follows the
    /// scroll bar's new width; otherwise the spacer stays at zero.
    /// </summary>
    private void VerticalScrollBarPanel_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      if (_leftFakeCanvas.Width > 0)
        _leftFakeCanvas.Width = _verticalScrollBarPanel.ActualWidth;
    }

    /// <summary>
    /// Reacts only when the splitter becomes visible, hides it again, and uses the flag to ignore
    /// the change it causes itself.
    /// </summary>
    private void EditorSplitter_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if (_splitterVisibilityChanging || (bool)e.NewValue == false)
        return;

      _splitterVisibilityChanging = true;
      try
      {
        UIElement splitter = (UIElement)sender;
        splitter.Visibility = Visibility.Hidden;
      }
      finally
      {
        _splitterVisibilityChanging = false;
      }
    }

    /// <summary>
    /// Copies the new zoom to every WPF adapter in the compare control's units, this one included,
    /// so all panes keep the same zoom.
    /// </summary>
    private void TextView_ZoomLevelChanged(object sender, ZoomLevelChangedEventArgs e)
    {
      var compareControl = ServiceProvider.GetService(typeof(Devart.FileCompare.FileCompareControl)) as Devart.FileCompare.FileCompareControl;
      foreach (CompareUnit unit in compareControl.UnitsContainer)
      {
        if (unit.Editor is VsWpfEditorAdapter)
          (unit.Editor as VsWpfEditorAdapter).WpfTextView.ZoomLevel = e.NewZoomLevel;
      }
      Redraw(true);
    }

    /// <summary>
    /// Repaints when a selection exists or its size differs from the last one. Going from a
    /// selection to an empty caret repaints once, while repeated empty caret moves do not.
    /// </summary>
    private void Selection_SelectionChanged(object sender, EventArgs e)
    {
      this.OnCaretPositionChanged();
      System.Drawing.Rectangle sel = this.Selection;
      if (!sel.Size.IsEmpty || sel.Size != _lastSelectionRect.Size)
      {
        var editor = (ServiceProvider.GetService(typeof(TextCompareControl)) as Devart.FileCompare.FileCompareControl);
        editor.Invalidate(this);
      }
      _lastSelectionRect = sel;
    }

    /// <summary>
    /// The timer is disposed on its first tick, so each Start call sequence yields at most one
    /// invalidation.
    /// </summary>
    private void DeferInvalidateTimer_Tick(object sender, EventArgs e)
    {
      this.DisposeDeferInvalidateTimer();
      var editor = (ServiceProvider.GetService(typeof(TextCompareControl)) as Devart.FileCompare.FileCompareControl);
      editor.Invalidate(this);
    }

    /// <summary>
    /// Handles only left and right buttons. A double click of either one is reported as a left
    /// double click, using screen coordinates from Control.MousePosition.
    /// </summary>
    private void Element_PreviewMouseAction(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      e.Handled = false;
      if (e.ChangedButton != System.Windows.Input.MouseButton.Left && e.ChangedButton != System.Windows.Input.MouseButton.Right)
        return;

      if (e.ClickCount == 2)
      {
        this.OnMouseAction(new TextMouseEventArgs(TextMouseAction.DblClick, MouseButtons.Left, false, Control.MousePosition.X, Control.MousePosition.Y));
        return;
      }

      if (e.ButtonState == System.Windows.Input.MouseButtonState.Pressed)
      {
        if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
          e.Handled = this.OnMouseAction(new TextMouseEventArgs(TextMouseAction.MouseDown, MouseButtons.Left, false, Control.MousePosition.X, Control.MousePosition.Y));
        else
          e.Handled = this.OnMouseAction(new TextMouseEventArgs(TextMouseAction.MouseDown, MouseButtons.Right, false, Control.MousePosition.X, Control.MousePosition.Y));
        // When OnMouseAction handles a mouse down, the render canvas becomes hit-testable and
        // takes the following input until the next mouse move turns it off.
        _renderCanvas.IsHitTestVisible = e.Handled;
        return;
      }

      if (e.ButtonState == System.Windows.Input.MouseButtonState.Released)
      {
        if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
          this.OnMouseAction(new TextMouseEventArgs(TextMouseAction.MouseUp, MouseButtons.Left, false, Control.MousePosition.X, Control.MousePosition.Y));
        else
          this.OnMouseAction(new TextMouseEventArgs(TextMouseAction.MouseUp, MouseButtons.Right, false, Control.MousePosition.X, Control.MousePosition.Y));
        return;
      }
    }

    /// <summary>
    /// Reports the currently pressed buttons and returns hit testing to the editor underneath.
    /// </summary>
    private void Element_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
    {
      this.OnMouseAction(new TextMouseEventArgs(TextMouseAction.MouseMove, Control.MouseButtons, false, Control.MousePosition.X, Control.MousePosition.Y));
      _renderCanvas.IsHitTestVisible = false;
    }

    /// <summary>
    /// Searches depth first through nested Panels only and returns the first Grid whose full type
    /// name equals typeName, checking the panel itself first.
    /// </summary>
    private Grid FindGrid(string typeName, Panel panel)
    {
      Grid grid = panel as Grid;
      if (grid != null
        && grid.GetType().FullName == typeName)
        return grid;
      foreach (object item in panel.Children)
      {
        Panel childPanel = item as Panel;
        if (childPanel != null)
        {
          Grid result = this.FindGrid(typeName, childPanel);
          if (result != null)
            return result;
        }
      }
      return null;
    }

    /// <summary>
    /// Starts at the panel's logical parent and climbs while the parent is a Panel. It returns the
    /// first Grid found, or null when the chain leaves Panels.
    /// </summary>
    private Grid FindParentGrid(Panel panel)
    {
      while (panel.Parent is Panel)
      {
        Grid grid = panel.Parent as Grid;
        if (grid != null)
          return grid;
        panel = (Panel)panel.Parent;
      }

      return null;
    }

    /// <summary>
    /// Recurses through the visual tree. A hidden element's subtree is not visited, and children
    /// that are not UIElements are recursed without any check.
    /// </summary>
    private void HideThirdPartyElements(DependencyObject parentElement)
    {
      int numOfChildren = VisualTreeHelper.GetChildrenCount(parentElement);
      for (int elementIndex = 0; elementIndex < numOfChildren; elementIndex++)
      {
        DependencyObject element = VisualTreeHelper.GetChild(parentElement, elementIndex) as DependencyObject;
        string typeName = element.GetType().FullName;
        UIElement uiElement = element as UIElement;
        if (uiElement != null)
          if (Array.IndexOf(ElementsToHide, typeName) >= 0 || (typeName.IndexOf(VsTypePrefix) != 0 && typeName.IndexOf(SystemPrefix) != 0))
          {
            uiElement.Visibility = Visibility.Hidden;
            continue;
          }
        this.HideThirdPartyElements(element);
      }
    }

    /// <summary>
    /// Overview margin parts that are hidden even though their types lie inside the platform
    /// namespace.
    /// </summary>
    private static readonly string[] ElementsToHide = new string[]
    {
      "Microsoft.VisualStudio.Text.OverviewMargin.Implementation.ChangeTrackingMarginElement",
      "Microsoft.VisualStudio.Text.OverviewMargin.Implementation.MarkMarginElement",
      "Microsoft.VisualStudio.Text.OverviewMargin.Implementation.ErrorMarginElement",
      "Microsoft.VisualStudio.Text.OverviewMargin.Implementation.SourceImageMarginElement",
      "Microsoft.VisualStudio.Text.OverviewMargin.Implementation.OverviewMargin+CaretElement"
    };

    /// <summary>
    /// Calling again while the timer runs stops and restarts it, so the 100 ms countdown begins
    /// afresh from the latest call.
    /// </summary>
    private void StartDeferInvalidateTimer()
    {
      if (_deferInvalidateTimer == null)
      {
        _deferInvalidateTimer = new System.Windows.Forms.Timer();
        _deferInvalidateTimer.Interval = 100;
        _deferInvalidateTimer.Tick += DeferInvalidateTimer_Tick;
      }
      else
        _deferInvalidateTimer.Stop();
      _deferInvalidateTimer.Start();
    }

    private void DisposeDeferInvalidateTimer()
    {
      if (_deferInvalidateTimer != null)
      {
        _deferInvalidateTimer.Stop();
        _deferInvalidateTimer.Tick -= DeferInvalidateTimer_Tick;
        _deferInvalidateTimer.Dispose();
        _deferInvalidateTimer = null;
      }
    }

    public IWpfTextView WpfTextView
    {
      get { return _wpfTextView; }
    }

    /// <summary>
    /// Returned in device pixels by scaling the canvas's logical size; before the canvas exists, a
    /// 100 by 100 placeholder is used.
    /// </summary>
    protected override System.Drawing.Size ClientSize
    {
      get
      {
        if (_renderCanvas == null)
          return new System.Drawing.Size(100, 100);
        return new System.Drawing.Size((int)_renderCanvas.LogicalToDeviceScaleX(_renderCanvas.ActualWidth),
          (int)_renderCanvas.LogicalToDeviceScaleY(_renderCanvas.ActualHeight));
      }
    }

    /// <summary>
    /// A scroll bar counts only when its panel was found and is currently Visible.
    /// </summary>
    protected override ScrollBars VisibleScrollBars
    {
      get
      {
        ScrollBars result = ScrollBars.None;
        if (_verticalScrollBarPanel != null && _verticalScrollBarPanel.Visibility == Visibility.Visible)
          result |= ScrollBars.Vertical;
        if (_horizontalScrollBarPanel != null && _horizontalScrollBarPanel.Visibility == Visibility.Visible)
          result |= ScrollBars.Horizontal;
        return result;
      }
    }

    protected override bool IsVerticalScrollBarInChars
    {
      get { return WordWrap; }
    }

    protected override bool IsCaretChangedAfterModifications
    {
      get { return false; }
    }

    /// <summary>
    /// The immediately flag is not used; invalidating the canvas visual leads to a new Render pass.
    /// </summary>
    public override void Redraw(bool immediately)
    {
      if (_renderCanvas != null)
        _renderCanvas.InvalidateVisual();
    }

    protected override Devart.Shell.Compare.IDiffPalette DiffPalette
    {
      get { return WpfDiffPalette.Instance; }
    }

    /// <summary>
    /// If this view's tagger is not registered yet, the spans are stored and applied later by
    /// DiffTagManager_DiffTagerRegistered; a later call replaces any stored spans.
    /// </summary>
    public void SetDiffTags(ICollection<Devart.Shell.TextSpan> spans)
    {
      if (_wpfTextView != null)
      {
        var tagger = DiffTagManager.GetDiffTagger(_wpfTextView);
        if (tagger != null)
          tagger.SetTags(spans);
        else
        {
          _pendingDiffSpans = spans;
          DiffTagManager.DiffTagerRegistered += this.DiffTagManager_DiffTagerRegistered;
        }
      }
    }

    /// <summary>
    /// Device pixels are converted to logical units before PointToScreen. An empty point is
    /// returned while the canvas is not connected to a presentation source.
    /// </summary>
    public override System.Drawing.Point ClientToScreen(System.Drawing.Point point)
    {
      if (_renderCanvas == null || PresentationSource.FromDependencyObject(_renderCanvas) == null)
        return System.Drawing.Point.Empty;

      var logicalPoint = new System.Windows.Point(
        _renderCanvas.DeviceToLogicalScaleX(point.X),
        _renderCanvas.DeviceToLogicalScaleY(point.Y));
      logicalPoint = _renderCanvas.PointToScreen(logicalPoint);
      return new System.Drawing.Point((int)logicalPoint.X, (int)logicalPoint.Y);
    }

    public override System.Drawing.Point ClientToPos(int x, int y)
    {
      // Converts device y to a view coordinate by undoing the zoom percentage and adding
      // ViewportTop. For example, y 150 at zoom 150 with ViewportTop 400 gives 100 + 400 = 500.
      y = (int)(y * 100.0 / _wpfTextView.ZoomLevel + _wpfTextView.ViewportTop);
      ITextViewLine firstVisibleLine = null;
      // Y 0 maps to the first visible line, and a y below the formatted lines falls back to the
      // last visible line. X is always -1 and Y is the buffer line number.
      if (y == 0)
        firstVisibleLine = _wpfTextView.TextViewLines.FirstVisibleLine;
      else
      {
        firstVisibleLine = _wpfTextView.TextViewLines.GetTextViewLineContainingYCoordinate(y);
        if (firstVisibleLine == null)
          firstVisibleLine = _wpfTextView.TextViewLines.LastVisibleLine;
      }
      return new System.Drawing.Point(-1, _wpfTextView.TextBuffer.CurrentSnapshot.GetLineNumberFromPosition(firstVisibleLine.Start.Position));
    }

    public override string GetLine(int lineIndex)
    {
      if (_wpfTextView != null)
      {
        ITextSnapshot snapshot = _wpfTextView.TextSnapshot;
        if (snapshot != null)
        {
          // Out-of-range indexes, a disposed view or a missing snapshot give an empty string
          // instead of throwing.
          if (lineIndex >= 0 && lineIndex < snapshot.LineCount)
          {
            ITextSnapshotLine snapshotLine = snapshot.GetLineFromLineNumber(lineIndex);
            if (snapshotLine != null)
              return snapshotLine.GetText();
          }
        }
      }
      return string.Empty;
    }

    public override int GetLineLength(int lineIndex)
    {
      if (_wpfTextView != null)
      {
        ITextSnapshot snapshot = _wpfTextView.TextSnapshot;
        if (snapshot != null)
        {
          // Uses the same range checks as GetLine and returns 0 when the line is unavailable.
          if (lineIndex >= 0 && lineIndex < snapshot.LineCount)
          {
            ITextSnapshotLine snapshotLine = snapshot.GetLineFromLineNumber(lineIndex);
            if (snapshotLine != null)
              return snapshotLine.Length;
          }
        }
      }
      return 0;
    }

    /// <summary>
    /// The inverse of ClientToScreen: the screen point is made relative to the canvas, then scaled
    /// to device pixels.
    /// </summary>
    public override System.Drawing.Point ScreenToClient(System.Drawing.Point point)
    {
      if (PresentationSource.FromDependencyObject(_renderCanvas) == null)
        return System.Drawing.Point.Empty;
      var clientPoint = new System.Windows.Point(point.X, point.Y);
      clientPoint = _renderCanvas.PointFromScreen(clientPoint);
      return new System.Drawing.Point(
        (int)_renderCanvas.LogicalToDeviceScaleX(clientPoint.X),
        (int)_renderCanvas.LogicalToDeviceScaleY(clientPoint.Y));
    }

    public override void SetScrollPosition(bool vertical, int position)
    {
      // Scrolling is skipped while the view is laying out. An InvalidOperationException from the
      // base is swallowed, leaving the position unchanged.
      if (_wpfTextView.InLayout)
        return;
      try
      {
        base.SetScrollPosition(vertical, position);
      }
      catch (InvalidOperationException) { }
    }

    public override double GetLineHeight()
    {
      // Multiplies line height by zoom percent, then scales to device pixels. For example, 16 at
      // zoom 125 gives 20 logical units, which is 30 device pixels at 150 percent scaling.
      return _renderCanvas.LogicalToDeviceScaleY(_wpfTextView.LineHeight * _wpfTextView.ZoomLevel / 100.0);
    }

    /// <summary>
    /// Caret line changes go through the same deferred invalidation as resizes.
    /// </summary>
    public override void OnChangeCaretLine(IVsTextView pView, int iNewLine, int iOldLine)
    {
      this.StartDeferInvalidateTimer();
    }

    public override ISpanTracker GetSpanTracker()
    {
      if (_spanTracker == null)
        _spanTracker = new SpanTracker();
      return _spanTracker;
    }

    protected override int GetPointOfLineColumn(IVsTextView textView, int line, int column, Microsoft.VisualStudio.OLE.Interop.POINT[] ppt)
    {
      if (_mainGrid == null) // Invalid setup.
        return 0;

      // The device y offset of the text view's top inside the main grid; this offset plus 1 is
      // subtracted from every returned y.
      int oneCYPointHeight = (int)_mainGrid.LogicalToDeviceScaleY(_wpfTextView.VisualElement.TransformToAncestor(_mainGrid).Transform(new System.Windows.Point(0, 0)).Y);
      bool outOfLayout = false;

      // Layout bounds are checked only without word wrap. With word wrap, every line goes to the
      // base implementation.
      if (!WordWrap)
      {
        int firstLineNumber = _wpfTextView.TextSnapshot.GetLineNumberFromPosition((int)_wpfTextView.TextViewLines.FirstVisibleLine.Start);
        if (line < firstLineNumber)
          outOfLayout = true;
        else
        {
          int lastLineNumber = _wpfTextView.TextSnapshot.GetLineNumberFromPosition((int)_wpfTextView.TextViewLines.LastVisibleLine.End);
          if (line > lastLineNumber)
            outOfLayout = true;
        }
      }

      if (outOfLayout)
      {
        if (_scrollMap == null)
        {
          var ciscms = ServiceProvider.GetService(typeof(SComponentModel)) as IComponentModel;
          var isms = ciscms.GetService<IScrollMapFactoryService>();
          _scrollMap = isms.Create(_wpfTextView, false);
        }

        if (_scrollMap != null)
        {
          VirtualSnapshotPoint snapshotPoint;
          // A missing output array, a negative column or a line outside the snapshot gives
          // E_INVALIDARG; a column past the line end becomes virtual space.
          if (ppt == null || ppt.Length == 0 || !TryToVirtualSnapshotPoint(_wpfTextView.TextSnapshot, line, column, out snapshotPoint))
            return UnsafeNativeMethods.E_INVALIDARG;

          int imin, ilast, pos;
          // Only pos, the current vertical scroll position, is used afterwards; this call
          // overwrites line.
          this.GetScrollInfo(true, out imin, out ilast, out pos, out line);
          var coordinate = _scrollMap.GetCoordinateAtBufferPosition(snapshotPoint.Position);
          var lineHeight = this.GetLineHeight();
          var firstVisibleLineTop = (_wpfTextView.TextViewLines.FirstVisibleLine.Top - _wpfTextView.ViewportTop) * _wpfTextView.ZoomLevel / 100.0;
          ppt[0].x = 0;
          // Example: coordinate 120.4 and pos 100 floor to 20, so 20 × line height 20 + first line
          // top -5 - offset 0 - 1 = 394.
          ppt[0].y = (int)(Math.Floor(coordinate - pos) * lineHeight + firstVisibleLineTop) - oneCYPointHeight - 1;

          return UnsafeNativeMethods.S_OK;
        }
      }

      // The offset adjustment is applied only when the base returns 0, which is S_OK.
      int zero = base.GetPointOfLineColumn(textView, line, column, ppt);
      if (zero == 0)
        ppt[0].y -= (oneCYPointHeight + 1);

      return zero;
    }

    protected override System.Drawing.Point CalculateLastLinePositionInternal()
    {
      if (WordWrap)
      {
        // With word wrap, the height runs from the top of the first visible line to the bottom of
        // the last formatted line, scaled by the zoom percentage.
        double height = _wpfTextView.TextViewLines.WpfTextViewLines[_wpfTextView.TextViewLines.WpfTextViewLines.Count - 1].Bottom -
          _wpfTextView.TextViewLines.FirstVisibleLine.Top;
        height *= _wpfTextView.ZoomLevel / 100.0;
        return new System.Drawing.Point(0, (int)height);
      }
      else
        return base.CalculateLastLinePositionInternal();
    }


    protected override void UpdateScrollBarsAppearance()
    {
      if (_mainGrid == null)
        return;
      // The corner host is added to or removed from the right grid according to MoveScrollBars.
      // Its width is the system vertical scroll bar width converted to logical units.
      if (_rightGrid != null && _cornerHost != null)
      {
        if (MoveScrollBars)
        {
          if (!_rightGrid.Children.Contains(_cornerHost))
            _rightGrid.Children.Add(_cornerHost);
          _cornerHost.Width = _mainGrid.DeviceToLogicalScaleX(UnsafeNativeMethods.GetSystemMetrics(UnsafeNativeMethods.SM_CXVSCROLL));
          _cornerHost.Height = _mainGrid.DeviceToLogicalScaleY(base.GetCornerControlsHeight());
        }
        else
        {
          if (_rightGrid.Children.Contains(_cornerHost))
            _rightGrid.Children.Remove(_cornerHost);
        }
      }

      // Moving the scroll bar requires both the scroll bar panel and the glyph grid; without
      // either, it stays where it is.
      if (_verticalScrollBarPanel == null || _glyphGrid == null)
        return;
      if (IsVerticalLeftScrollBar && MoveScrollBars)
      {
        // Moves the scroll bar into column 0 of the glyph grid. Each glyph child shifts one column
        // right, and a column is added whenever a child sits in the last column.
        if (_mainGrid.Children.Contains(_verticalScrollBarPanel))
        {
          _mainGrid.Children.Remove(_verticalScrollBarPanel);
          Grid.SetColumn(_verticalScrollBarPanel, 0);
          foreach (UIElement child in _glyphGrid.Children)
          {
            int column = Grid.GetColumn(child);
            if (column + 1 == _glyphGrid.ColumnDefinitions.Count)
              _glyphGrid.ColumnDefinitions.Add(new ColumnDefinition());
            Grid.SetColumn(child, column + 1);
          }
          _leftFakeCanvas.Width = _verticalScrollBarPanel.ActualWidth;
          _glyphGrid.Children.Add(_verticalScrollBarPanel);
        }
      }
      else
      if (!_mainGrid.Children.Contains(_verticalScrollBarPanel))
      {
        // Reverses the move: each glyph child shifts back one column, the spacer returns to zero
        // width, and the panel goes back to its original main grid column.
        _glyphGrid.Children.Remove(_verticalScrollBarPanel);
        _leftFakeCanvas.Width = 0;
        Grid.SetColumn(_verticalScrollBarPanel, 0);
        foreach (UIElement child in _glyphGrid.Children)
        {
          int column = Grid.GetColumn(child);
          Grid.SetColumn(child, column - 1);
        }
        Grid.SetColumn(_verticalScrollBarPanel, _verticalScrollBarColumn);
        _mainGrid.Children.Add(_verticalScrollBarPanel);
      }
    }

    /// <summary>
    /// Left empty, so whatever the base implementation does here does not run for this adapter.
    /// </summary>
    protected override void SetupWndProc()
    {
    }

    /// <summary>
    /// Rejects a negative column or a line outside the snapshot. A column beyond the line's end is
    /// accepted and becomes virtual space.
    /// </summary>
    private bool TryToVirtualSnapshotPoint(ITextSnapshot snapshot, int line, int column, out VirtualSnapshotPoint virtualPoint)
    {
      if (line < 0 || line >= snapshot.LineCount || column < 0)
      {
        virtualPoint = new VirtualSnapshotPoint();
        return false;
      }
      virtualPoint = new VirtualSnapshotPoint(snapshot.GetLineFromLineNumber(line), column);
      return true;
    }

    /// <summary>
    /// Returns early if already disposed. base.Dispose runs in the finally block even if unhooking
    /// throws, and clearing _wpfTextView makes GetLine and GetLineLength return their defaults
    /// afterwards.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (_disposed)
        return;

      try
      {
        DiffTagManager.DiffTagerRegistered -= this.DiffTagManager_DiffTagerRegistered;
        if (_splitterControl != null)
          _splitterControl.IsVisibleChanged -= EditorSplitter_IsVisibleChanged;
        if (_verticalScrollBarPanel != null)
          _verticalScrollBarPanel.SizeChanged -= VerticalScrollBarPanel_SizeChanged;
        _wpfTextView.ZoomLevelChanged -= this.TextView_ZoomLevelChanged;
        _wpfTextView.Selection.SelectionChanged -= this.Selection_SelectionChanged;
        if (_renderCanvas != null)
        {
          _renderCanvas.MouseMove -= new System.Windows.Input.MouseEventHandler(this.Element_MouseMove);
          _renderCanvas.SizeChanged -= RenderCanvas_SizeChanged;
          _renderCanvas.Render -= RenderCanvas_Render;
        }
        if (_editorElement != null)
        {
          _editorElement.MouseMove -= new System.Windows.Input.MouseEventHandler(this.Element_MouseMove);
          _editorElement.PreviewMouseDown -= new System.Windows.Input.MouseButtonEventHandler(this.Element_PreviewMouseAction);
          _editorElement.PreviewMouseUp -= new System.Windows.Input.MouseButtonEventHandler(this.Element_PreviewMouseAction);
        }
        if (_glyphGrid != null)
        {
          _glyphGrid.MouseMove -= new System.Windows.Input.MouseEventHandler(this.Element_MouseMove);
          _glyphGrid.PreviewMouseDown -= new System.Windows.Input.MouseButtonEventHandler(this.Element_PreviewMouseAction);
          _glyphGrid.PreviewMouseUp -= new System.Windows.Input.MouseButtonEventHandler(this.Element_PreviewMouseAction);
        }
        this.DisposeDeferInvalidateTimer();

        if (_rightGrid != null)
        {
          if (_rightGrid.Children.Contains(_cornerHost))
            _rightGrid.Children.Remove(_cornerHost);
          _rightGrid = null;
        }

        if (_cornerHost != null)
        {
          _cornerHost.Dispose();
          _cornerHost = null;
        }

        _wpfTextView = null;
      }
      finally
      {
        base.Dispose(disposing);
      }
    }
  }
}
