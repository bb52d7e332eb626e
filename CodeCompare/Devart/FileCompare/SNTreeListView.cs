/*
 * Shows a NavigateItem hierarchy as a single-column tree and raises RaiseNodeAction with the item
 * kept in a node's Tag when that node is double-clicked or focused when Return is pressed.
 * UpdateTree rebuilds all nodes from the root item's children, dropping identical items when
 * IncludeIdenticalItems is false, and keeps focus, selection, columns and temporarily expanded
 * nodes across the rebuild. A subscription to the shared StructureNavigationPalette repaints the
 * control on palette changes, and Dispose removes it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Devart.Common;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.Compare.TreeViewEx;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
  public class SNTreeListView : TreeListView
  {
    private const int WM_SETREDRAW = 0x000B;

    private TreeListColumn _column;
    private bool _isDisposed;
    /// <summary>
    /// Checked only while nodes are built, so a change takes effect at the next UpdateTree call.
    /// </summary>
    private bool _includeIdenticalItems = true;

    private RaiseNodeActionHandler _raiseNodeAction;

    public SNTreeListView()
    {
      InitializeComponents();
      InitializeImages();

      RowOptions.ItemHeight = 18;
      ViewOptions.ShowGridLines = false;

      StructureNavigationPalette.Instance.Changed += Palette_Changed;
    }

    #region Public members

    public bool IncludeIdenticalItems
    {
      get { return _includeIdenticalItems; }
      set { _includeIdenticalItems = value; }
    }

    /// <summary>
    /// BeginUpdateInternal(false) and BeginUpdate suspend painting before the clear and are undone
    /// in reverse order afterwards, so the rebuild is not drawn step by step. The root item gets no
    /// node of its own, and a null root leaves the tree empty.
    /// </summary>
    public void UpdateTree(NavigateItem rootItem)
    {
      TrialChecks_35C18E6DAE3E2C42A4377510C0FA6CEC.StartTrialCheckThread();

      BeginUpdateInternal(false);

      BeginUpdate();

      var context = CurrentContext.Empty;
      context.Options = CurrentContext.SaveOptionsEnum.Columns | CurrentContext.SaveOptionsEnum.FocusedNode 
        | CurrentContext.SaveOptionsEnum.Selection | CurrentContext.SaveOptionsEnum.TemporaryExpandedNodes;

      SaveCurrentContextState(ref context);

      Nodes.Clear();
      if (rootItem != null)
      {
        foreach (Node node in CreateNodes(rootItem))
        {
          Nodes.Add(node);
        }
      }

      RestoreContextState(context);

      EndUpdate();

      BeginUpdateInternal(true);
    }


    #region Protected members

    protected override void Dispose(bool disposing)
    {
      if (_isDisposed)
      {
        return;
      }

      // Set first, so a second Dispose call returns at once without disposing the images or
      // unsubscribing again.
      _isDisposed = true;
 
      if (disposing)
      {
        if (Images != null)
        {
          Images.Dispose();
        }
        // Removes the handler added in the constructor; otherwise the shared palette would keep a
        // reference to this control and call Invalidate on it after disposal.
        StructureNavigationPalette.Instance.Changed -= Palette_Changed;
      }

      base.Dispose(disposing);
    }

    protected override void OnMouseDoubleClick(MouseEventArgs e)
    {
      // A hit node raises the node action in place of the base handling, so only clicks away from
      // every node reach the base class.
      Node node = CalcHitNode(new Point(e.X, e.Y));
      if (node != null)
      {
        OnRaiseNodeAction(node);
      }
      else
      {
        base.OnMouseDoubleClick(e);
      }
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Return && FocusedNode != null)
      {
        OnRaiseNodeAction(FocusedNode);
      }
      else
      {
        base.OnKeyDown(e);
      }
    }

    #endregion Protected members

    #endregion Public members

    #region Private members

    private void InitializeComponents()
    {
      TreeListPainter.GridLinePen = new Pen(DefaultColors.LightThemeGridLineColor, 0);

      CellPainter = new StructureCellPainter(this);
      MultiSelect = false;

      RowOptions.ShowHeader = false;

      Cursor = Cursors.Arrow;

      ColumnsOptions.DrawColumnHeaders = false;

      _column = new TreeListColumn(StringTable.GetString(1687577930), StringTable.GetString(1687577978), true);
      _column.AutoSize = true;

      Columns.AddRange(new[] { _column });
    }

    private void InitializeImages()
    {
      Images = new ImageList();
      Images.ColorDepth = ColorDepth.Depth32Bit;
      Images.ImageSize = new Size(16, 16);
      Images.TransparentColor = Color.FromArgb(0, 128, 0);

      // AddStrip cuts the strip into 16-pixel-wide images in order, so a NavigateItem's IconIndex
      // picks one of these images through the node's ImageId.
      Images.Images.AddStrip(CodeIcons.GetIcons());
    }

    private Node[] CreateNodes(NavigateItem item)
    {
      List<Node> result = new List<Node>();

      foreach (NavigateItem child in item.Children)
      {
        // With IncludeIdenticalItems false, an Identical child is dropped with its whole subtree;
        // CreateNodeTree applies the same filter at every level below.
        if (IncludeIdenticalItems || child.State != ComparisonState.Identical)
        {
          result.Add(CreateNodeTree(child));
        }
      }
      return result.ToArray();
    }


    private Node CreateNodeTree(NavigateItem item)
    {
      Node result = CreateNode(item);

      foreach (NavigateItem child in item.Children)
      {
        if (IncludeIdenticalItems || child.State != ComparisonState.Identical)
        {
          result.Nodes.Add(CreateNodeTree(child));
        }
      }
      return result;
    }
    
    private Node CreateNode(NavigateItem item)
    {
      // Every node starts expanded and keeps its item in Tag, which OnRaiseNodeAction reads back.
      return new Node(item.Text)
      {
        Expanded = true,
        ImageId = item.IconIndex,
        Tag = item
      };
    }

    private void BeginUpdateInternal(bool beginUpdating)
    {
      // True sends 1 to resume painting and then repaints with Refresh; false sends 0, which
      // suspends painting until the next call with true.
      UnsafeNativeMethods.SendMessage(Handle, WM_SETREDRAW, beginUpdating ? 1 : 0, 0);

      if (beginUpdating)
      {
        Refresh();
      }
    }

    private void OnRaiseNodeAction(Node node)
    {
      if (node != null && _raiseNodeAction != null && node.Tag is NavigateItem)
      {
        _raiseNodeAction((node.Tag as NavigateItem));
      }
    }

    #region event handlers

    private void Palette_Changed(object sender, EventArgs e)
    {
      Invalidate();
    }

    #endregion event handlers
    #endregion Private members

    public delegate void RaiseNodeActionHandler(NavigateItem item);

    public event RaiseNodeActionHandler RaiseNodeAction
    {
      add
      {
        RaiseNodeActionHandler temp; 
        do
        {
          // Stores the combined list only if the field still holds the value that was read; if
          // another thread changed it in between, the loop retries with the new value.
          temp = _raiseNodeAction;
          RaiseNodeActionHandler newEvent = (RaiseNodeActionHandler)Delegate.Combine(temp, value);
          if (System.Threading.Interlocked.CompareExchange(ref _raiseNodeAction, newEvent, temp) == temp)
            break;
        } while (true);
      }
      remove
      {
        RaiseNodeActionHandler temp; 
        do
        {
          temp = _raiseNodeAction;
          RaiseNodeActionHandler newEvent = (RaiseNodeActionHandler)Delegate.Remove(temp, value);
          if (System.Threading.Interlocked.CompareExchange(ref _raiseNodeAction, newEvent, temp) == temp)
            break;
        } while (true);
      }
    }
  }
}
