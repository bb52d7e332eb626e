/*
 * Shows one side of a folder comparison, source or target, as a tree list with name, size and
 * modified-date columns. It builds one node for each FolderComparerResult and tags that node with
 * a ComparisonResultView. The owning FolderCompareControl is resolved lazily from the service
 * provider and supplies the options, folders, file systems and inline edit service, while menu
 * commands come from IActionService. UpdateNodes rebuilds the whole tree or replaces one subtree,
 * and SaveContext/RestoreContext carry expansion state across such rebuilds, keyed by the old
 * result object. Dropping one or two existing folders sets the compared folders, and the nested
 * NodeEditor runs inline renames, cancelling them when nodes are rebuilt or smart-collapsed.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Devart.Common;
using Devart.Common.IoC;
using Devart.FolderCompare.Resources;
using Devart.Shell.Compare;
using Devart.Shell.Compare.TreeViewEx;
using Keys = Devart.FolderCompare.Resources.Keys;

namespace Devart.FolderCompare
{
    public class FCTreeListView : TreeListView
    {
        #region Fields
        private readonly IocServiceProvider _serviceProvider;
        private readonly NodeEditor _editNodeComponent;
        /// <summary>
        /// Filled by FolderCompareControl() on first successful resolve. The drag handlers read
        /// this field directly rather than calling the resolver.
        /// </summary>
        private FolderCompareControl folderCompareControl;
        private TreeListColumn columnName;
        private TreeListColumn columnSize;
        private TreeListColumn columnModifiedDate;
        /// <summary>
        /// Pen for the top and bottom border lines drawn in OnPaint. It starts as a system pen and
        /// is replaced by the color provider's border pen when one is registered.
        /// </summary>
        private Pen dotPen;
        /// <summary>
        /// True for the source tree. It decides which folder a drop sets first, which file system
        /// and selected nodes the context menu uses, and which copy and merge direction the menu
        /// offers.
        /// </summary>
        private bool isSource = true;
        /// <summary>
        /// Saved expansion state keyed by result object identity. SaveContext adds an entry only if
        /// the key is absent, so the first save wins, and RestoreContext removes the entry it
        /// consumes.
        /// </summary>
        private Dictionary<FolderComparerResult, CurrentContext> resultContextDictionary = new Dictionary<FolderComparerResult, CurrentContext>();
        #endregion

        #region Events
        /// <summary>
        /// Raised at the start of SmartCollapse, before any node changes. NodeEditor listens to it
        /// so that an active inline rename is cancelled.
        /// </summary>
        public event EventHandler SmartCollapsing;

        /// <summary>
        /// Raised before either UpdateNodes overload touches the nodes, so an inline rename on a
        /// node that is about to be removed is cancelled first.
        /// </summary>
        public event EventHandler NodesUpdating;
        #endregion

        #region Constructor
        /// <summary>
        /// The order matters here. The fields and editor are set before Initialize, which resolves
        /// the control and builds the columns. InitializeImages then loads the image strip whose
        /// indexes nodes use.
        /// </summary>
        public FCTreeListView(IocServiceProvider serviceProvider, bool isSourceTree)
        {
            _serviceProvider = serviceProvider;
            isSource = isSourceTree;
            _editNodeComponent = new NodeEditor(this);

            this.FontChanged += FCTreeListView_FontChanged;
            this.AllowDrop = true;
            this.DragEnter += FCTreeListView_DragEnter;
            this.DragDrop += FCTreeListView_DragDrop;

            Initialize();
            InitializeImages();
            // Palette changes only repaint the control. ColorProvider changes, subscribed in
            // Initialize, reapply every color.
            FolderComparePalette.Instance.Changed += Instance_Changed;
        }
        #endregion

        #region Services Properties
        /// <summary>
        /// Resolves the control once and caches it. While the control can't be resolved, this
        /// returns null and tries again on the next call, so callers that dereference the result
        /// need the control to be registered first.
        /// </summary>
        private FolderCompareControl FolderCompareControl()
        {
            if (folderCompareControl == null && _serviceProvider.CanResolve(typeof(FolderCompareControl)))
            {
                folderCompareControl = _serviceProvider.Resolve<FolderCompareControl>();
            }
            return folderCompareControl;
        }

        /// <summary>
        /// Not cached: the service is resolved again on every call.
        /// </summary>
        private IActionService ActionService()
        {
            return _serviceProvider.Resolve<IActionService>(); 
        }
        #endregion

        #region Columns
        /// <summary>
        /// A VisibleIndex of -1 hides a column. The name column is always first, size is second and
        /// date third when they are shown.
        /// </summary>
        public void UpdateColumnsVisibility()
        {
            columnName.VisibleIndex = 0;
            columnSize.VisibleIndex = FolderCompareControl().Options.IsShowSizeColumn ? 1 : -1;
            columnModifiedDate.VisibleIndex = FolderCompareControl().Options.IsShowModifiedDateColumn ? 2 : -1;
        }

        /// <summary>
        /// Sets each column to the measured width of a sample formatted value in that column's
        /// font, plus one pixel. It runs from the FontChanged handler, so the widths follow font
        /// changes; the name column is left to auto-size.
        /// </summary>
        private void UpdateColumnWidths()
        {
            DateTime sampleDate = new DateTime(2222, 12, 22, 22, 22, 22);
            columnModifiedDate.Width = TextRenderer.MeasureText(GetModifiedDateString(sampleDate), columnModifiedDate.Font).Width + 1;
            columnSize.Width = TextRenderer.MeasureText(GetSizeString(1073731338.24m), columnSize.Font).Width + 1;
        }
        #endregion

        #region Index
        /// <summary>
        /// Maps a column key to its slot in a FolderNode2's three-element value array, so that, for
        /// example, Keys.optionsSize gives 1. Any unknown key gives -1.
        /// </summary>
        internal static int GetColumnIndex(string e)
        {
            if (e == Keys.optionsName)
            {
                return 0;
            }
            else if (e == Keys.optionsSize)
            {
                return 1;
            }
            else if (e == Keys.optionsModifiedDate)
            {
                return 2;
            }
            return -1;
        }
        #endregion

        #region DragEvents
        /// <summary>
        /// Accepts the drop only if there is at least one path and none is already open on either
        /// side. The first path goes to this tree's side. The second path goes to the other side
        /// only when exactly two were dropped, so a single path leaves the other side unchanged.
        /// </summary>
        private void FCTreeListView_DragDrop(object sender, DragEventArgs e)
        {
            DataObject dataObject = e.Data as DataObject;
            if (dataObject != null && dataObject.ContainsFileDropList() && dataObject.GetFileDropList().Count > 0 &&
                PathsCheck(dataObject.GetFileDropList()))
            {
                StringCollection paths = dataObject.GetFileDropList();
                folderCompareControl.SetFolder(isSource, paths[0]);

                if (paths.Count == 2)
                {
                    folderCompareControl.SetFolder(!isSource, paths[1]);
                }
            }
        }

        /// <summary>
        /// Compares each path exactly, and case-sensitively, against both open folders with
        /// trailing backslashes removed. It stops at the first match after showing one message, so
        /// each drop shows the message at most once.
        /// </summary>
        private bool PathsCheck(StringCollection paths)
        {
            string folderView = folderCompareControl.SourceFolder.TrimEnd('\\');
            string folderView2 = folderCompareControl.TargetFolder.TrimEnd('\\');

            foreach (string item in paths)
            {
                if (item.Equals(folderView) || item.Equals(folderView2))
                {
                    _serviceProvider.Resolve<IMessageService>().ShowMessage(Strings.MsgFolderAlreadyOpened);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Shows the copy effect only for a file drop list of one or two entries that all exist as
        /// directories. Three or more paths, or any file among them, give None.
        /// </summary>
        private void FCTreeListView_DragEnter(object sender, DragEventArgs e)
        {
            DragDropEffects effects = DragDropEffects.None;
            DataObject dataObject = e.Data as DataObject;
            
            if (e.Data.GetDataPresent(DataFormats.FileDrop) && dataObject != null && dataObject.ContainsFileDropList()) 
            {
                StringCollection paths = dataObject.GetFileDropList();
                if (paths.Count == 1 || paths.Count == 2)
                {
                    if (PathsExists(paths))
                    {
                        effects = DragDropEffects.Copy;
                    }        
                }
            }
            e.Effect = effects;
        }
        
        /// <summary>
        /// Uses &amp;= so that every path is checked even after one fails. The result is true only
        /// if all paths exist, and it is true for an empty collection.
        /// </summary>
        private bool PathsExists(StringCollection paths)
        {
            bool result = true;
            foreach (string item in paths)
            {
                result &= Devart.Common.PathHelper.DirectoryExists(item);
            }
            return result;
        }
        #endregion

        #region Initialize
        /// <summary>
        /// Columns must exist before InitializeColors loops over them. The font handler is called
        /// directly so that widths are measured now instead of waiting for a FontChanged event.
        /// </summary>
        private void Initialize()
        {
            dotPen = SystemPens.ControlDark;
            // A pen width of 0 draws one-pixel lines. InitializeColors replaces this pen when a
            // ColorProvider is registered.
            TreeListPainter.GridLinePen = new Pen(DefaultColors.LightThemeGridLineColor, 0);

            CellPainter = new FolderCellPainter(this, FolderCompareControl());

            MultiSelect = true;
            RowOptions.ShowHeader = false;
            this.Cursor = Cursors.Arrow;

            ColumnsOptions.DrawColumnHeaders = true;
            ColumnsOptions.IsAllowResize = false;
            ColumnsOptions.IsDrawHotColumn = false;

            // Only the name column auto-sizes, with a 200-pixel minimum. The size and date columns
            // get fixed widths from UpdateColumnWidths.
            columnName = new TreeListColumn(Keys.optionsName, Keys.optionsDefaultName, true);
            columnName.AutoSizeMinSize = 200;
            columnName.AutoSize = true;
            this.Columns.Add(columnName);

            columnSize = new TreeListColumn(Keys.optionsSize, Keys.optionsDefaultSize);
            // Sizes are right-aligned so that the digits line up.
            columnSize.CellFormat.TextAlignment = ContentAlignment.MiddleRight;
            this.Columns.Add(columnSize);

            columnModifiedDate = new TreeListColumn(Keys.optionsModifiedDate, Keys.optionsDefaultModifiedDate);
            this.Columns.Add(columnModifiedDate);

            FCTreeListView_FontChanged(this, EventArgs.Empty);

            UpdateColumnsVisibility();
            SubscribeOnColors(true);
            InitializeColors();
        }

        /// <summary>
        /// AddStrip splits the folder strip into 16x16 images. GetNodeImageIndex returns indexes
        /// into this list.
        /// </summary>
        private void InitializeImages()
        {
            this.Images = new ImageList();
            this.Images.ColorDepth = ColorDepth.Depth32Bit;
            this.Images.ImageSize = new Size(16, 16);
            this.Images.Images.AddStrip(TreeViewHelpers.GetFolderImages());
        }
        #endregion

        #region Custom
        /// <summary>
        /// Focus counts as visible only when the control reports this tree as the active one and
        /// the tree also has keyboard focus.
        /// </summary>
        public bool IsFocusVisible()
        {
            return (FolderCompareControl().ActiveTreeView == this) && this.Focused;
        }

        /// <summary>
        /// Per-node focus cue. It needs a ComparisonResultView tag, the focused node in the
        /// focus-visible tree, and a one-sided state that matches the swap flag. For example,
        /// unswapped with OnlyInSource gives true, swapped with OnlyInTarget gives true, and
        /// Identical gives false.
        /// </summary>
        public override bool IsFocusVisible(Node node)
        {
            var resultNode = node.Tag as ComparisonResultView;
            if (resultNode == null)
            {
                return false;
            }
            
            var state = resultNode.GetResult().State;
            return IsFocusVisible() && IsFocusedNode(node) &&
                ((resultNode.IsSwapped() && state == ComparisonState.OnlyInTarget) ||
                (!resultNode.IsSwapped() && state == ComparisonState.OnlyInSource));
        }
        #endregion

        #region Overrides
        /// <summary>
        /// The message 0x85 and WM_PAINT go straight to the base, so exceptions during painting
        /// propagate. Any other message runs inside a try, and an exception from the base handler
        /// is reported through OnOperationFailed instead of escaping.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == 0x85 || m.Msg == 0x0f /*WM_PAINT*/)
            {
                base.WndProc(ref m);
                return;
            }

            try
            {
                base.WndProc(ref m);
            }
            catch (Exception ex)
            {
                FolderCompareControl().OnOperationFailed(ex);
            }
            
        }

        /// <summary>
        /// A double-click with Shift or Ctrl returns without base handling. A plain left
        /// double-click on a file row, outside the expand box, runs CompareAction if it is enabled.
        /// Folders, the expand box, empty space and other buttons fall through to base.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            if ((ModifierKeys & System.Windows.Forms.Keys.Shift) == System.Windows.Forms.Keys.Shift)
            {
                return;
            }

            if ((ModifierKeys & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control)
            {
                return;
            }

            if (e.Button == MouseButtons.Left)
            {
                Node node = CalcHitNode(new Point(e.X, e.Y));

                if (node != null)
                {
                    bool inExpandRect = false;
                    if (IsInExpandPlus(node, e.Location))
                    {
                        inExpandRect = true;
                    }

                    // The cast relies on every hit node carrying a ComparisonResultView tag, as
                    // InsertResult sets.
                    if (!inExpandRect && !((ComparisonResultView)node.Tag).IsFolder())
                    {
                        var action = ActionService().GetAction<CompareAction>();
                        if (action.Enabled)
                        {
                            action.Execute();
                        }

                        // Returns even when the action is disabled, so the base never handles a
                        // double-click on a file row.
                        return;
                    }
                }
            }

            base.OnMouseDoubleClick(e);
        }

        /// <summary>
        /// Takes focus on every mouse-up before base processing, so clicking either tree makes it
        /// the focused one for IsFocusVisible.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            this.Focus();
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Enter on a focused file node runs CompareAction when it is enabled and is consumed
        /// either way. Other keys, and Enter on folders, reach the base.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Return && FocusedNode != null && !((ComparisonResultView)FocusedNode.Tag).IsFolder())
            {
                var action = ActionService().GetAction<CompareAction>();
                if (action.Enabled)
                {
                    action.Execute();
                }

                return;
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        /// The border lines are drawn after base painting so that they end up on top of it.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawHelper.SafeDrawLine(e.Graphics, dotPen, 0, 0, this.Width, 0);
            DrawHelper.SafeDrawLine(e.Graphics, dotPen, 0, this.Height, this.Width, this.Height);
        }

        /// <summary>
        /// A click on an item, single or on the multi-folder selector, gets the node action menu.
        /// Any other location gets the column and filter toggles. The registered menu service is
        /// used when available, otherwise a new ContextMenuService is created, and the shortcut
        /// provider stays null if none is registered.
        /// </summary>
        protected override void OnShowContextMenu(ContextMenuLocationType type, object contextMenuObject, Point location)
        {
            List<ContextMenuItemInfo> menuItems = new List<ContextMenuItemInfo>();
            if (type == ContextMenuLocationType.ItemSimpleClick || type == ContextMenuLocationType.ItemMultiForlderSelectorClick )
            {
                FillNodeMenuItems(menuItems);
            }
            else
            {
                FillHostMenuItems(menuItems);
            }
            ContextMenuInfo menuInfo = new ContextMenuInfo(TreeViewHelpers.GetContextMenuActionGroupKey(), menuItems);
            IContextMenuService service = null;
            if (_serviceProvider.CanResolve(typeof(IContextMenuService)))
            {
                service = _serviceProvider.Resolve<IContextMenuService>();
            }
            else
            {
                service = new ContextMenuService(_serviceProvider);
            }
            IShortcutProvider shortcutService = null;
            if (_serviceProvider.CanResolve(typeof(IShortcutProvider)))
            {
                shortcutService = _serviceProvider.Resolve<IShortcutProvider>();
            }

            service.ShowContextMenu(this, menuInfo, location.X, location.Y, shortcutService);
        }

        /// <summary>
        /// On disposing, detaches the handlers attached in the constructor and Initialize, and
        /// disposes the editor, which cancels any edit in progress.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                SubscribeOnColors(false);
                this.FontChanged -= FCTreeListView_FontChanged;
                this.DragEnter -= FCTreeListView_DragEnter;
                this.DragDrop -= FCTreeListView_DragDrop;
                _editNodeComponent.Dispose();

                FolderComparePalette.Instance.Changed -= Instance_Changed;
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Update Methods
        /// <summary>
        /// Refreshes the name, image, size and date of the node already shown for result. A root
        /// result, one without a parent, or a result with no node is ignored.
        /// </summary>
        public void UpdateNode(FolderComparerResult result, bool isSource)
        {
            if (result.Parent != null)
            {
                Node node = FindNodeByResultInDepth(result);
                if (node != null)
                {
                    UpdateNodeText(node);
                    UpdateNodeImage(node);
                    UpdateNodeLength(node);
                    UpdateNodeModifiedDate(node);
                }
            }
        }

        /// <summary>
        /// Full rebuild. Only the root's children get nodes; the root itself doesn't. The first
        /// top-level node is focused, or nothing if the tree ends up empty. The update lock is
        /// released in finally even if building throws.
        /// </summary>
        public void UpdateNodes(FolderComparerResult rootElement, bool isSource)
        {
            if (NodesUpdating != null)
            {
                NodesUpdating(this, EventArgs.Empty);
            }

            Nodes.BeginUpdate();
            try
            {
                Nodes.Clear();

                if (rootElement != null)
                {
                    // InsertResult can skip identical results, so Nodes may end up with fewer
                    // entries than rootElement has children.
                    foreach (FolderComparerResult item in rootElement)
                    {
                        AddResult(item, isSource, Nodes);
                    }
                }
                FocusedNode = Nodes.Count > 0 ? Nodes[0] : null;
            }
            finally
            {
                Nodes.EndUpdate();
            }
        }

        /// <summary>
        /// Replaces one subtree in place. It remembers the old node's owner collection and previous
        /// sibling, removes the node, and inserts the new result after that sibling so the position
        /// is kept. If oldElement has no node, nothing is inserted.
        /// </summary>
        public void UpdateNodes(FolderComparerResult oldElement, FolderComparerResult newElement, bool isSource)
        {
            if (NodesUpdating != null)
            {
                NodesUpdating(this, EventArgs.Empty);
            }

            Nodes.BeginUpdate();

            Node folderCompareNode = FindNodeByResultInDepth(oldElement);
            if (folderCompareNode != null)
            {
                Node prevSibling = folderCompareNode.PrevSibling;
                NodeCollection folderCompareOwner = folderCompareNode.Owner;
                folderCompareNode.RemoveFromParent();

                InsertResult(newElement, isSource, folderCompareOwner, prevSibling);
            }

            Nodes.EndUpdate();
        }

        /// <summary>
        /// The name comes from the left node, or is empty when there is none. Untagged nodes are
        /// left unchanged.
        /// </summary>
        public void UpdateNodeText(Node node)
        {
            if (node == null)
            {
                return;
            }

            ComparisonResultView folderCompareNode = node.Tag as ComparisonResultView;
            if (folderCompareNode == null)
            {
                return;
            }

            node[Keys.optionsName] = folderCompareNode.GetLeftNode() != null ? folderCompareNode.GetLeftNode().Name : string.Empty;
        }

        public void UpdateNodeImage(Node node)
        {
            if (node == null)
            {
                return;
            }

            // For FolderNode2 the index is also recomputed whenever the node's expansion changes.
            node.ImageId = TreeViewHelpers.GetNodeImageIndex(node);
        }

        /// <summary>
        /// Only file left nodes get a size, and a length of -1 clears the cell. For other or
        /// missing left nodes the cell is left as it was.
        /// </summary>
        public void UpdateNodeLength(Node node)
        {
            if (node == null)
            {
                return;
            }

            ComparisonResultView folderCompareNode = node.Tag as ComparisonResultView;
            if (folderCompareNode == null)
            {
                return;
            }

            IFileNode fileNode = folderCompareNode.GetLeftNode() as IFileNode;
            if (fileNode != null)
            {
                if (fileNode.Length == -1)
                {
                    node[Keys.optionsSize] = string.Empty;
                    return;
                }
                node[Keys.optionsSize] = GetSizeString(fileNode.Length);
            }
        }
        
        /// <summary>
        /// DateTime.MinValue is treated as no date and shown empty. Other dates are converted to
        /// local time before formatting.
        /// </summary>
        public void UpdateNodeModifiedDate(Node node)
        {
            if (node == null)
            {
                return;
            }
            
            ComparisonResultView folderCompareNode = node.Tag as ComparisonResultView;
            if (folderCompareNode == null)
            {
                return;
            }

            if (folderCompareNode.GetLeftNode() != null)
            {
                if (folderCompareNode.GetLeftNode().ModifiedDate == DateTime.MinValue)
                {
                    node[Keys.optionsModifiedDate] = string.Empty;
                    return;
                }
                node[Keys.optionsModifiedDate] = GetModifiedDateString(folderCompareNode.GetLeftNode().ModifiedDate.ToLocalTime());
            }
        }

        #endregion

        #region Expand/Collapse

        /// <summary>
        /// Depth is counted from the top level, and 0 means no limit. For example, level 1 expands
        /// only the qualifying top-level folders: the core recurses with 0 and returns immediately.
        /// Nodes that are already expanded are never collapsed.
        /// </summary>
        public void ExpandNonIdenticalNodes(int level)
        {
            this.Nodes.BeginUpdate();
            if (level == 0) level = int.MaxValue;
            ExpandNonIdenticalNodesCore(Nodes, level);
            this.Nodes.EndUpdate();
        }

        /// <summary>
        /// Works as a toggle. If every changed folder that has children is already expanded, it
        /// collapses everything. Otherwise it expands exactly the Modified, OnlyInSource and
        /// OnlyInTarget folders and collapses all other nodes.
        /// </summary>
        public void SmartCollapse()
        {
            if (SmartCollapsing != null)
            {
                SmartCollapsing(this, EventArgs.Empty);
            }
            
            Nodes.BeginUpdate();

            if (IsAllExpanded(Nodes))
            {
                CollapseAll();
            }
            else
            {
                SmartCollapseCore(Nodes);
            }

            Nodes.EndUpdate();
        }

        /// <summary>
        /// Collapses each top-level node together with all of its descendants.
        /// </summary>
        public void CollapseAll()
        {
            Nodes.BeginUpdate();
            foreach (Node node in Nodes)
            {
                node.CollapseAll();
            }
            Nodes.EndUpdate();
        }

        public void ExpandAll()
        {
            Nodes.BeginUpdate();
            foreach (Node node in Nodes)
            {
                node.ExpandAll();
            }
            Nodes.EndUpdate();
        }
        #endregion

        #region Helper methods
        private Node AddResult(FolderComparerResult result, bool isSource, NodeCollection owner)
        {
            // Appends after the current last node, keeping the result order.
            return InsertResult(result, isSource, owner, owner.LastNode);
        }

        /// <summary>
        /// Builds the subtree recursively. With hiding on, an Identical result is skipped along
        /// with all its children, and null is returned. The node joins the tree before its children
        /// are added, each child is appended after the current last child, and cell values are
        /// filled only after the children exist.
        /// </summary>
        private Node InsertResult(FolderComparerResult result, bool isSource, NodeCollection owner, Node nodeAfter)
        {
            if (FolderCompareControl().Options.IsHideIdenticalFiles && result.State == ComparisonState.Identical)
                return null;

            Node folderCompareNode = new FolderNode2();
            folderCompareNode.Tag = new ComparisonResultView(result, isSource);

            owner.InsertAfter(folderCompareNode, nodeAfter);

            foreach (FolderComparerResult item in result)
            {
                InsertResult(item, isSource, folderCompareNode.Nodes, folderCompareNode.Nodes.LastNode);
            }

            // New nodes start collapsed whatever state a reused node collection had.
            folderCompareNode.Expanded = false;

            UpdateNodeText(folderCompareNode);
            UpdateNodeImage(folderCompareNode);
            UpdateNodeLength(folderCompareNode);
            UpdateNodeModifiedDate(folderCompareNode);

            return folderCompareNode;
        }
        
        /// <summary>
        /// The limit drops by one per level. Recursion continues into every node, including
        /// identical or collapsed ones, until the limit reaches 0.
        /// </summary>
        private void ExpandNonIdenticalNodesCore(NodeCollection nodeCollection, int level)
        {
            if (level == 0) return;

            foreach (Node node in nodeCollection)
            {
                ComparisonResultView resultNode = node.Tag as ComparisonResultView;
                if (resultNode != null && resultNode.IsFolder() && resultNode.GetResult().State != ComparisonState.Identical)
                {
                    node.Expanded = true;
                }
                ExpandNonIdenticalNodesCore(node.Nodes, level-1);
            }
        }

        /// <summary>
        /// Assigns Expanded on every node. It is true only for changed folders, so files and
        /// identical folders end up collapsed.
        /// </summary>
        private void SmartCollapseCore(NodeCollection nodeCollection)
        {
            foreach (Node node in nodeCollection)
            {
                ComparisonResultView resultNode = node.Tag as ComparisonResultView;
                node.Expanded = resultNode != null && resultNode.IsFolder() &&
                    (resultNode.GetResult().State == ComparisonState.Modified || resultNode.GetResult().State == ComparisonState.OnlyInSource || resultNode.GetResult().State == ComparisonState.OnlyInTarget);

                SmartCollapseCore(node.Nodes);
            }
        }

        /// <summary>
        /// Returns false as soon as any changed folder with children is collapsed, searching even
        /// below collapsed nodes. Identical folders and files don't affect the result, and an empty
        /// collection gives true.
        /// </summary>
        private bool IsAllExpanded(NodeCollection nodeCollection)
        {
            foreach (Node node in nodeCollection)
            {
                ComparisonResultView resultNode = node.Tag as ComparisonResultView;
                if (resultNode != null && resultNode.IsFolder() && node.HasChildren)
                {
                    if (!node.Expanded)
                    {
                        if (resultNode.GetResult().State == ComparisonState.Modified || resultNode.GetResult().State == ComparisonState.OnlyInSource || resultNode.GetResult().State == ComparisonState.OnlyInTarget)
                        {
                            return false;
                        }
                    }
                }
                if (!IsAllExpanded(node.Nodes))
                {
                    return false;
                }
            }
            return true;
        }

        private string GetSizeString(decimal size)
        {
            // FileSizeFormatProvider decides the text for the F format.
            return string.Format(new FileSizeFormatProvider(), "{0:F}", size);
        }

        private string GetModifiedDateString(DateTime modifiedData)
        {
            // Uses the current culture's default date and time format.
            return string.Format("{0}", modifiedData);
        }
        #endregion

        #region Save/Restore context

        /// <summary>
        /// Captures the state of the subtree under result, before it is replaced: the top-level
        /// nodes for a root result, otherwise the children of the result's node. Null or
        /// already-saved results are ignored. The saved options are all except IndentsInfo.
        /// </summary>
        public void SaveContext(FolderComparerResult result)
        {
            if (result == null || resultContextDictionary.ContainsKey(result))
            {
                return;
            }

            var context = CurrentContext.Empty;
            context.Options = CurrentContext.SaveOptionsEnum.All & ~CurrentContext.SaveOptionsEnum.IndentsInfo;
            NodeCollection nodeCollection = null;
            if (result.Parent == null)
            {
                nodeCollection = Nodes;
            }
            else
            {
                var node = FindNodeByResultInDepth(result);
                if (node != null)
                {
                    nodeCollection = node.Nodes;
                }
            }
            
            SaveCurrentContextState(nodeCollection, ref context);

            resultContextDictionary.Add(result, context);
        }

        /// <summary>
        /// Looked up by the same object that was passed to SaveContext, even though the tree now
        /// holds nodes for newResult. After restoring, a non-root newResult's node takes the saved
        /// base-node expansion, and the entry is then dropped; newResult is read, so it must be
        /// non-null here.
        /// </summary>
        public void RestoreContext(FolderComparerResult oldResult, FolderComparerResult newResult)
        {
            if (oldResult != null && resultContextDictionary.ContainsKey(oldResult))
            {
                var currentContext = resultContextDictionary[oldResult];

                Nodes.BeginUpdate();
                
                RestoreContextState(currentContext);
                
                if (newResult.Parent != null)
                {
                    Node node = this.FindNodeByResultInDepth(newResult);
                    if (node != null)
                    {
                        node.Expanded = currentContext.IsExpandedBaseNode;
                    }
                }
                
                Nodes.EndUpdate();
                
                resultContextDictionary.Remove(oldResult);
            }
        }

        /// <summary>
        /// Drops all saved states, so later SaveContext calls can save the same results again.
        /// </summary>
        public void ClearContext()
        {
            resultContextDictionary.Clear();
        }
        #endregion

        #region Path
        /// <summary>
        /// Walks from the node up to the root, prepending a backslash and the display name at each
        /// level whose name is non-empty. For example, b.txt under src under a gives \a\src\b.txt.
        /// </summary>
        protected override string GetAbsoluteNodePath(Node node)
        {
            StringBuilder path = new StringBuilder();

            Node parent = node;
            do
            {
                ComparisonResultView fileNode = parent.Tag as ComparisonResultView;
                string fileName = fileNode.GetDisplayNode() != null ? fileNode.GetDisplayNode().Name : string.Empty;
                if (!string.IsNullOrEmpty(fileName))
                {
                    path.Insert(0, fileName);
                    path.Insert(0, @"\");
                }

                parent = parent.Parent;

            } while (parent != null);

            return path.ToString();
        }

        public Node FindNodeByResultInDepth(FolderComparerResult result)
        {
            return FindNodeByResultInDepth(this.Nodes, result);
        }

        /// <summary>
        /// Depth-first, pre-order search that matches by reference identity rather than equality
        /// and returns the first hit. A null result throws, and every visited node must carry a
        /// ComparisonResultView tag.
        /// </summary>
        public Node FindNodeByResultInDepth(NodeCollection treeNodeCollection, FolderComparerResult result)
        {
            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            foreach (Node item in treeNodeCollection)
            {
                if (ReferenceEquals((item.Tag as ComparisonResultView).GetResult(), result))
                {
                    return item;
                }
                
                Node innerNode = FindNodeByResultInDepth(item.Nodes, result);
                if (innerNode != null)
                {
                    return innerNode;
                }
            }
            return null;
        }
        #endregion

        #region Event handlers
        private void Instance_Changed(object sender, EventArgs e)
        {
            Invalidate();
        }

        private void FCTreeListView_FontChanged(object sender, EventArgs e)
        {
            UpdateColumnWidths();
        }
        #endregion

        #region Context menu
        /// <summary>
        /// Builds nothing when neither folder is set. The shell explorer item appears only if every
        /// selected item on this side has a real left node, not a WaitNode, that exists in this
        /// side's file system; a single failure drops it. Compare, rename, delete and
        /// refresh-selected also require a non-empty active selection.
        /// </summary>
        private void FillNodeMenuItems(List<ContextMenuItemInfo> menuItems)
        {
            if (string.IsNullOrEmpty(FolderCompareControl().SourceFolder) && string.IsNullOrEmpty(FolderCompareControl().TargetFolder))
            {
                return;
            }

            bool hasSelection = FolderCompareControl().GetNodeDataInActiveSource().Count > 0;
            IFileSystemOperations fileSystem = isSource ? FolderCompareControl().GetSourceFileSystem() : FolderCompareControl().GetTargetFileSystem();
            List<ComparisonResultView> selectedItems = isSource ? FolderCompareControl().GetSourceNodes() : FolderCompareControl().GetTargetNodes();
            List<string> paths = new List<string>();
            bool showExplorerMenu = selectedItems.Count > 0;
            foreach (ComparisonResultView item in selectedItems)
            {
                if (item.GetLeftNode() != null && !(item.GetLeftNode() is WaitNode))
                {
                    CompareNode compareNode = item.GetLeftNode();
                    if (fileSystem.Exists(compareNode))
                    {
                        paths.Add(fileSystem.GetDisplayName(NodePath.FromNode(compareNode)));
                        continue;
                    }
                }
                showExplorerMenu = false;
                break;
            }

            if (showExplorerMenu)
            {
                menuItems.Add(new ExplorerContextMenuItemInfo(paths));
            }
            if (hasSelection)
            {
                menuItems.Add(CreateMenuItem(ActionService().GetAction<CompareAction>()));
                menuItems.Add(new SeparatorContextMenuItemInfo());
            }
            // The copy direction follows the side: the source tree copies right and the target
            // tree copies left.
            menuItems.Add(isSource ? CreateMenuItem(ActionService().GetAction<CopyToRightAction>()) : CreateMenuItem(ActionService().GetAction<CopyToLeftAction>()));
            menuItems.Add(CreateMenuItem(ActionService().GetAction<CopyToFolderAction>()));
            menuItems.Add(isSource ? CreateMenuItem(ActionService().GetAction<MergeAllToRightAction>()) : CreateMenuItem(ActionService().GetAction<MergeAllToLeftAction>()));
            menuItems.Add(new SeparatorContextMenuItemInfo());
            menuItems.Add(CreateMenuItem(ActionService().GetAction<SelectAddedAction>()));
            menuItems.Add(CreateMenuItem(ActionService().GetAction<SelectRemovedAction>()));
            menuItems.Add(CreateMenuItem(ActionService().GetAction<SelectModifiedAction>()));
            menuItems.Add(CreateMenuItem(ActionService().GetAction<InvertSelectionAction>()));
            menuItems.Add(CreateMenuItem(ActionService().GetAction<SelectAllAction>()));
            menuItems.Add(new SeparatorContextMenuItemInfo());
            menuItems.Add(CreateMenuItem(ActionService().GetAction<CopyPathAction>()));
            menuItems.Add(CreateMenuItem(ActionService().GetAction<OpenInExplorerAction>()));
            if (hasSelection)
            {
                menuItems.Add(CreateMenuItem(ActionService().GetAction<RenameAction>()));
                menuItems.Add(CreateMenuItem(ActionService().GetAction<DeleteAction>()));
            }
            menuItems.Add(CreateMenuItem(ActionService().GetAction<CreateFolderAction>()));
            menuItems.Add(new SeparatorContextMenuItemInfo());
            menuItems.Add(CreateMenuItem(ActionService().GetAction<RefreshAction>()));
            if (hasSelection)
            {
                menuItems.Add(CreateMenuItem(ActionService().GetAction<RefreshSelectedAction>()));
            }
            menuItems.Add(new SeparatorContextMenuItemInfo());
            menuItems.Add(CreateMenuItem(ActionService().GetAction<ShowOptionsAction>()));
        }

        /// <summary>
        /// The size, date and hide-identical toggles flip options on the control when clicked, and
        /// the checked state is read when the menu is built. The name entry is added with no
        /// action.
        /// </summary>
        private void FillHostMenuItems(List<ContextMenuItemInfo> menuItems)
        {
            menuItems.Add(new CustomActionContextMenuItemInfo(Keys.optionsDefaultName, false, true, (MethodInvoker)null));
            menuItems.Add(new CustomActionContextMenuItemInfo(Keys.optionsDefaultSize, true, FolderCompareControl().Options.IsShowSizeColumn, () =>
            {
                FolderCompareControl().Options.IsShowSizeColumn = !FolderCompareControl().Options.IsShowSizeColumn;
            }));
            menuItems.Add(new CustomActionContextMenuItemInfo(Keys.optionsDefaultModifiedDate, true, FolderCompareControl().Options.IsShowModifiedDateColumn, () =>
            {
                FolderCompareControl().Options.IsShowModifiedDateColumn = !FolderCompareControl().Options.IsShowModifiedDateColumn;
            }));
            menuItems.Add(new SeparatorContextMenuItemInfo());
            menuItems.Add(new CustomActionContextMenuItemInfo(Keys.optionsHideIdenticalFiles, true, FolderCompareControl().Options.IsHideIdenticalFiles, () =>
            {
                FolderCompareControl().Options.IsHideIdenticalFiles = !FolderCompareControl().Options.IsHideIdenticalFiles;
            }));
        }

        /// <summary>
        /// A null action gives a null item, which callers add as it is. The caption is empty unless
        /// the action provides one, and the image index depends on both the action and the side.
        /// </summary>
        private ContextMenuItemInfo CreateMenuItem(IAction action)
        {
            if (action == null)
            {
                return null;
            }

            string caption = string.Empty;
            ICaptionProvider captionProvider = action as ICaptionProvider;
            if (captionProvider != null)
            {
                caption = captionProvider.Caption;
            }
            int imageIndex = TreeViewHelpers.GetActionImageIndex(action, isSource);
            return new ActionContextMenuItemInfo(caption, imageIndex, action);
        }
        #endregion

        #region Colors
        /// <summary>
        /// Attaches or detaches the same handler. It does nothing when no ColorProvider is
        /// registered.
        /// </summary>
        private void SubscribeOnColors(bool subscribe)
        {
            if (_serviceProvider.CanResolve(typeof(ColorProvider)))
            {
                ColorProvider colorProvider = _serviceProvider.Resolve<ColorProvider>();
                if (subscribe)
                {
                    colorProvider.Changed += ColorProvider_Changed;
                    return;
                }
                colorProvider.Changed -= ColorProvider_Changed;
            }
        }

        /// <summary>
        /// Without a ColorProvider nothing changes, and the system border pen and default gridline
        /// pen from Initialize remain.
        /// </summary>
        private void InitializeColors()
        {
            if (_serviceProvider.CanResolve(typeof(ColorProvider)))
            {
                ColorProvider colorProvider = _serviceProvider.Resolve<ColorProvider>();
                BackColor = colorProvider.GetColor(ColorIndex.FolderTreeBackground);
                ForeColor = colorProvider.GetColor(ColorIndex.FolderTreeForeground);
                dotPen = colorProvider.GetPen(ColorIndex.FolderTreeBorder);
                TreeListPainter.GridLinePen = colorProvider.GetPen(ColorIndex.FolderTreeGridLine);
                TreeListPainter.HeaderLinePen = colorProvider.GetPen(ColorIndex.FolderTreeHeaderLine);
                foreach (TreeListColumn column in Columns)
                {
                    column.CellFormat.BackColor = colorProvider.GetColor(ColorIndex.FolderTreeCellBackground);
                    column.CellFormat.ForeColor = colorProvider.GetColor(ColorIndex.FolderTreeCellForeground);
                    column.HeaderFormat.BackColor = colorProvider.GetColor(ColorIndex.FolderTreeHeaderBackground);
                    column.HeaderFormat.ForeColor = colorProvider.GetColor(ColorIndex.FolderTreeHeaderForeground);
                }
                Invalidate();
            }
        }

        private void ColorProvider_Changed(object sender, EventArgs e)
        {
            InitializeColors();
        }
        #endregion

        #region Edit Node

        public void EditNode(FolderComparerResult result, bool isSource, RenameEventHandler renameEventHandler)
        {
            _editNodeComponent.StartRename(result, isSource, renameEventHandler);
        }

        /// <summary>
        /// Handles one rename at a time. The node and callback are held from StartRename until
        /// ApplyDelegate, and the editor listens to view events only during that span.
        /// </summary>
        private sealed class NodeEditor : IDisposable
        {
            private readonly FCTreeListView _view;
            private Node _node = null;
            private RenameEventHandler _renameEventHandler = null;

            public NodeEditor(FCTreeListView view)
            {
                _view = view;
            }

            private InlineEditBoxService InlineEditBoxService()
            {
                return _view.FolderCompareControl().GetService(typeof(InlineEditBoxService)) as InlineEditBoxService;
            }

            /// <summary>
            /// Gives up if the result has no item on the requested side, has no node, or has no
            /// edit rectangle. Horizontal scroll is reset and the node is deselected before the
            /// refresh, and the box starts with the left node's name.
            /// </summary>
            public void StartRename(FolderComparerResult result, bool isSource, RenameEventHandler renameEventHandler)
            {
                if (isSource && result.SourceNode == null)
                {
                    return;
                }

                if (!isSource && result.TargetNode == null)
                {
                    return;
                }
                
                _node = _view.FindNodeByResultInDepth(result);
                if (_node == null)
                {
                    return;
                }

                Rectangle rect = CalculateEditRect(_node);
                if (rect == Rectangle.Empty)
                {
                    return;
                }
                _view.HScroll.Value = 0;

                if (_view.NodesSelection.Contains(_node))
                {
                    _view.NodesSelection.Remove(_node);
                }
                _view.Refresh();

                _renameEventHandler = renameEventHandler;
                InlineEditBoxService().StartEdit(_view, rect, ((ComparisonResultView)_node.Tag).GetLeftNode().Name, ApplyDelegate);
                SubscriveView();
            }

            /// <summary>
            /// Starts from the row rectangle narrowed to the base column. It shifts right by the
            /// left margin, the node indent plus 5, 15 more and the bitmap width, then grows 1 up,
            /// 2 taller and 1 wider. For example, with X 0, width 300, margin 2, indent 20 and
            /// bitmap 16, the result is X 58 and width 243.
            /// </summary>
            private Rectangle CalculateEditRect(Node node)
            {
                if (node == null)
                {
                    return Rectangle.Empty;
                }

                const int indent = 15;
                // The visible index is made relative to the first shown row by subtracting
                // VScrollValue.
                int index = NodeCollection.GetVisibleNodeIndex(node);
                Rectangle rect = _view.CalcRowRecangle(index - _view.VScrollValue);

                Rectangle baseColumnRect = _view.Columns.BaseColumn.CalculatedRect;
                rect.X = baseColumnRect.X;
                rect.Width = baseColumnRect.Width;

                const int checkboxLeftIndent = 15;
                rect.X += _view.ColumnsOptions.LeftMargin;
                rect.Width -= _view.ColumnsOptions.LeftMargin;

                int indentSize = _view.GetIndentSize(node) + 5;
                rect.X += indentSize;
                rect.Width -= indentSize;

                rect.X += checkboxLeftIndent;
                rect.Width -= indent;

                Image bitmap = _view.GetNodeBitmap(node);
                if (bitmap != null)
                {
                    rect.X += bitmap.Width;
                    rect.Width -= bitmap.Width;
                }

                rect.Y -= 1;
                rect.Height += 2;

                rect.Width += 1;

                return rect;
            }

            /// <summary>
            /// An applied, changed edit calls the handler with the left node, the swap flag and the
            /// new text; a true return leaves the node unselected. Cancelled or unchanged edits, or
            /// a missing handler, reselect the node. All state is then cleared.
            /// </summary>
            private void ApplyDelegate(object sender, InlineEditBoxService.EditBoxApplyEventArgs e)
            {
                bool isSelect = true;
                if (e.IsApply && e.IsTextChanged)
                {
                    if (_renameEventHandler != null)                   
                        isSelect = !_renameEventHandler((_node.Tag as ComparisonResultView).GetLeftNode(), (_node.Tag as ComparisonResultView).IsSwapped(), e.EditorControl.Text);
                }
                if (isSelect)
                    _view.NodesSelection.Add(_node);

                UnsubscribeView();
                _node = null;
                _renameEventHandler = null;
            }

            /// <summary>
            /// Attached only while an edit is active and detached in ApplyDelegate, so repeated
            /// renames don't stack handlers.
            /// </summary>
            private void SubscriveView()
            {
                _view.ColumnsSizesChanged += view_ColumnsSizeChanged;
                _view.SmartCollapsing += view_SmartCollapsing;
                _view.NodesUpdating += view_NodeUpdating;
            }

            private void UnsubscribeView()
            {
                _view.ColumnsSizesChanged -= view_ColumnsSizeChanged;
                _view.SmartCollapsing -= view_SmartCollapsing;
                _view.NodesUpdating -= view_NodeUpdating;
            }

            private void view_NodeUpdating(object sender, EventArgs e)
            {
                // The node being edited may be removed by the rebuild that follows.
                InlineEditBoxService().CancelEdit();
            }

            private void view_SmartCollapsing(object sender, EventArgs e)
            {
                InlineEditBoxService().CancelEdit();
            }

            /// <summary>
            /// Keeps the editor aligned with the name column after a column resize, as long as a
            /// rectangle can still be computed.
            /// </summary>
            private void view_ColumnsSizeChanged(object sender, System.EventArgs e)
            {
                Rectangle rect = CalculateEditRect(_node);
                if (rect != Rectangle.Empty)
                {
                    InlineEditBoxService().ResizeEdit(rect);
                }
            }

            /// <summary>
            /// Cancels only an edit that is actually in progress.
            /// </summary>
            public void Dispose()
            {
                if (InlineEditBoxService().IsInEditing)
                {
                    InlineEditBoxService().CancelEdit();
                }
            }
        }

        #endregion

        #region Nodes
        /// <summary>
        /// A node with three value slots, one per column. GetFieldIndex makes
        /// node[Keys.optionsSize] address slot 1, and the image index is recomputed whenever
        /// expansion changes.
        /// </summary>
        private sealed class FolderNode2 : Node
        {
            public FolderNode2() : base(new object[3]) { }

            protected override int GetFieldIndex(string name)
            {
                return FCTreeListView.GetColumnIndex(name);
            }

            protected override void OnExpandChanged()
            {
                ImageId = TreeViewHelpers.GetNodeImageIndex(this);
            }
        }
        #endregion

        /// <summary>
        /// The second argument receives the view's IsSwapped() value. Returning true keeps the
        /// renamed node out of the selection afterwards.
        /// </summary>
        public delegate bool RenameEventHandler(CompareNode nodeToRename, bool isSource, string newName);
    }
}
