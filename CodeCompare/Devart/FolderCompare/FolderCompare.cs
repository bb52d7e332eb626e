/*
 * Provides the helpers behind a folder-compare view: an inline text-box editor, a set of command
 * objects, a message collector, a path type for compare-tree nodes and a tree search.
 * InlineEditBoxService places a TextBox over a parent control and reports commit or cancel to a
 * caller-supplied delegate before it removes the box. Most action classes wrap a
 * FolderCompareControl: Enabled reads its compare result, busy flag, selection and active panel,
 * and Execute hands the work to the control or its tree view. NodePath is an immutable,
 * case-insensitive list of node names that caches its joined path and hash. SearchService walks
 * the FolderComparerResult tree depth-first, forward or backward, keeping its progress in a
 * SearchState. SearchResult records a match by path, so GoTo and CheckAvaliable look it up again
 * from the root before selecting it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.FolderCompare
{
    /// <summary>
    /// Runs one inline edit at a time. StartEdit creates and attaches a TextBox. Enter, Escape,
    /// losing focus or CancelEdit then ends the edit through EditBoxClose, which calls the caller's
    /// delegate first and removes the box afterwards. A second StartEdit before that close throws.
    /// </summary>
    public class InlineEditBoxService
    {
        /// <summary>
        /// the EditBox delegate declaration
        /// </summary>
        /// <param name="sender">owner</param>
        /// <param name="args">self constructed arguments</param>
        public delegate void EditBoxApplyDelegate(object sender, EditBoxApplyEventArgs args);

        /// <summary>
        /// Immutable data handed to the apply delegate. Because EditBoxClose calls the delegate
        /// before it removes the control, EditorControl is still attached and holds the final text
        /// while the handler runs.
        /// </summary>
        public class EditBoxApplyEventArgs : EventArgs
        {
            /// <summary>
            /// All three values are fixed by the constructor and only exposed through read-only
            /// properties.
            /// </summary>
            private readonly TextBox m_control;
            private readonly bool m_isApply;
            private readonly bool m_isTextChanged;

            public EditBoxApplyEventArgs(TextBox editorControl, bool isApply, bool isTextChanged)
            {
                m_control = editorControl;
                m_isApply = isApply;
                m_isTextChanged = isTextChanged;
            }

            public TextBox EditorControl
            {
                get { return m_control; }
            }

            /// <summary>
            /// True when the edit ends through Enter or loss of focus. False when it ends through
            /// Escape or CancelEdit.
            /// </summary>
            public bool IsApply
            {
                get { return m_isApply; }
            }

            /// <summary>
            /// Set by EditBoxClose with the string != operator, which is an ordinal, case-sensitive
            /// comparison. For example, an original "a.txt" edited to "A.txt" gives true, and
            /// retyping the same "a.txt" gives false.
            /// </summary>
            public bool IsTextChanged
            {
                get { return m_isTextChanged; }
            }
        } // class EditBoxApplyEventArgs

        /// <summary>
        /// EditBox controll object
        /// </summary>
        private TextBox m_editControl;

        /// <summary>
        /// used to prevent handling the event multiple times
        /// </summary>
        private bool m_isPerfofmEditBoxApply;

        /// <summary>
        /// original text
        /// </summary>
        private string m_strOriginalText;

        /// <summary>
        /// re-edit handler (commit EditBox)
        /// </summary>
        private EditBoxApplyDelegate m_editBoxApplyHandler;

        /// <summary>
        /// No setup is done here; each StartEdit sets up the editor, the original text and the
        /// handler afresh.
        /// </summary>
        public InlineEditBoxService(){}

        /// <summary>
        /// gets current Edit Box state
        /// EditBox state
        /// </summary>
        /// <value><c>true</c> if IsInEditing; otherwise, <c>false</c>.</value>
        public bool IsInEditing
        {
            get
            {
                // True from the InlineEditorAssign(new TextBox()) call in StartEdit until the
                // InlineEditorAssign(null) call in EditBoxRemoveControl.
                return m_editControl != null;
            }
        }

        private TextBox InlineEditor
        {
            get { return m_editControl; }
        }

        /// <summary>
        /// Every change to the editor field goes through this method so that the static
        /// IsInlineEditorActive flag always matches IsInEditing. Assigning m_editControl directly
        /// would leave that flag out of date.
        /// </summary>
        private void InlineEditorAssign(TextBox value)
        {
            m_editControl = value;
            Devart.CodeCompare.InlineEditorAccount.IsInlineEditorActive = this.IsInEditing;
        }

        /// <summary>
        /// initiates EditBox on the specified rectangle (location relative to Control)
        /// </summary>
        /// <param name="parent">TextBox parent</param>
        /// <param name="rect">rectangle of TextBox</param>
        /// <param name="text">TextBox text</param>
        /// <param name="editBoxApplyHandler">context handler for performing operation by <see cref="TextBox"/></param>
        public void StartEdit(Control parent, Rectangle rect, string text, EditBoxApplyDelegate editBoxApplyHandler)
        {
            if (parent == null)
            {
                // A null parent is rejected before any state changes, so a failed call leaves the
                // service idle.
                throw new ArgumentNullException("parent");
            }

            // Only one editor may be open. A second StartEdit before the first one closes throws
            // and keeps the open editor as it is.
            if (InlineEditor != null)
            {
                throw new ArgumentException("Perhaps the editor is not closed.");
            }

            // save original text
            m_strOriginalText = text;
            // Clears the flag in case it was left set, so the key and focus handlers of the new
            // box respond.
            m_isPerfofmEditBoxApply = false;
            m_editBoxApplyHandler = editBoxApplyHandler;

            // Creates the box first, because the property setup below goes through InlineEditor.
            // This also switches the static editor flag on.
            InlineEditorAssign(new TextBox());

            // setup edit control properties
            InlineEditor.AutoSize = false;
            // With AutoSize off, the TextBox keeps the full height of rect instead of the height
            // taken from its font. The box is placed at the rectangle's location and size, which
            // are relative to the parent.
            InlineEditor.Location = rect.Location;
            InlineEditor.Size = rect.Size;
            InlineEditor.BorderStyle = BorderStyle.FixedSingle;

            // These two subscriptions are the only ways the user can end the edit.
            // EditBoxRemoveControl detaches both of them again.
            InlineEditor.LostFocus += new EventHandler(m_editControl_LostFocus);
            InlineEditor.KeyDown += new KeyEventHandler(m_editControl_KeyDown);
            // The same string is saved as m_strOriginalText, so IsTextChanged compares against
            // exactly what the box showed at the start.
            InlineEditor.Text = text;

            // add edit control to control
            parent.Controls.Add(InlineEditor);
            // Focus goes to the box after it is added to the parent. Any later loss of focus
            // commits the edit through m_editControl_LostFocus.
            InlineEditor.Focus();
        }

        /// <summary>
        /// re-size EditBox by specified rect (location related to Control)
        /// </summary>
        /// <param name="newRect">new location</param>
        public void ResizeEdit(Rectangle newRect)
        {
            // Resizing is only valid while an edit is open; with no editor this throws.
            if (InlineEditor == null)
            {
                throw new ArgumentException("The editor is not started.");
            }

            // Suspending layout on the parent applies the location and size changes in one layout
            // pass. ResumeLayout(true) then forces that pass. The editor's Parent is the control
            // given to StartEdit.
            InlineEditor.Parent.SuspendLayout();

            InlineEditor.Location = newRect.Location;
            InlineEditor.Size = newRect.Size;

            InlineEditor.Parent.ResumeLayout(true);
        }

        /// <summary>
        /// cancels EditBox by restore original text
        /// </summary>
        public void CancelEdit()
        {
            // Cancelling with no open editor throws, just as ResizeEdit does.
            if (InlineEditor == null)
            {
                throw new ArgumentException("The editor is not started.");
            }

            // If a close is already running, for example when the apply handler itself calls
            // CancelEdit, this returns so that the delegate is not called twice.
            if (m_isPerfofmEditBoxApply)
            {
                return;
            }

            // Passing false means the handler sees IsApply as false, whatever the box now
            // contains.
            EditBoxClose(false);
        }

        /// <summary>
        /// Enter commits and Escape cancels. Every other key is left for the TextBox to handle
        /// normally.
        /// </summary>
        private void m_editControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Ignores keys that arrive while EditBoxClose is still running.
            if (m_isPerfofmEditBoxApply)
            {
                return;
            }

            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
            {
                EditBoxClose(e.KeyCode == Keys.Enter);
            }
        }

        /// <summary>
        /// Clicking or tabbing away from the box counts as a commit, so the handler receives
        /// IsApply true.
        /// </summary>
        private void m_editControl_LostFocus(object sender, EventArgs e)
        {
            // If the apply handler moves focus while a close is running, for instance by opening a
            // dialog, the resulting focus loss is ignored here rather than starting a second
            // close.
            if (m_isPerfofmEditBoxApply)
            {
                return;
            }
            EditBoxClose(true);
        }

        /// <summary>
        /// Ends the edit in a fixed order. It sets the re-entrancy flag, calls the handler while
        /// the box is still attached, removes the box, and then clears the flag. Removing the box
        /// before calling the handler would leave EditorControl without a parent.
        /// </summary>
        private void EditBoxClose(bool isApply)
        {
            m_isPerfofmEditBoxApply = true;

            if (m_editBoxApplyHandler != null)
            {
                // IsTextChanged is worked out at close time, from the text saved in StartEdit and
                // the box's current Text.
                m_editBoxApplyHandler(this, new EditBoxApplyEventArgs(InlineEditor, isApply, m_strOriginalText != InlineEditor.Text));
            }

            // Removal comes after the delegate call, so the handler can still read the box's Text
            // and Parent.
            EditBoxRemoveControl();
            // Clearing the flag here lets the next StartEdit, or any later handler, act normally.
            m_isPerfofmEditBoxApply = false;
        }

        /// <summary>
        /// close and destroy Edit Box, remomve Control of the parent Control
        /// </summary>
        private void EditBoxRemoveControl()
        {
            // Reached only from EditBoxClose. The guard throws if the editor has already been
            // cleared.
            if (InlineEditor == null)
            {
                throw new ArgumentException("There is no control.");
            }

            // remove event handlers
            Control parent = InlineEditor.Parent;
            // The parent is needed both to remove the box and to take focus back. A box without a
            // parent throws, and the editor field is left set.
            if (parent == null)
            {
                throw new InvalidOperationException("Edit control must have parent.");
            }

            // Unsubscribing with new delegate instances works, because delegate equality compares
            // the target object and the method.
            InlineEditor.LostFocus -= new EventHandler(m_editControl_LostFocus);
            InlineEditor.KeyDown -= new KeyEventHandler(m_editControl_KeyDown);

            // After the box is removed, the field is cleared, which also resets the static flag.
            // Focus then returns to the parent, and Refresh repaints the area the box covered.
            parent.Controls.Remove(InlineEditor);
            InlineEditorAssign(null);
            parent.Focus();
            parent.Refresh();
        }
    }

    #region Actions

    /// <summary>
    /// Always turns the whole selection over by calling the tree view's ConverSelection, and always
    /// reports success. It is enabled only when a compare result with at least one child exists and
    /// the control is not busy.
    /// </summary>
    public class InvertSelectionAction : Devart.Common.IoC.IAction, Devart.Shell.Compare.ICaptionProvider
    {
        private readonly FolderCompareControl m_compareControl;

        public InvertSelectionAction(FolderCompareControl compareControl)
        {
            m_compareControl = compareControl;
        }

        #region IAction Members

        public bool Enabled
        {
            get
            {
                // Each && stops at the first false, so Count is only read after CompareResult is
                // known to be non-null.
                return m_compareControl.CompareResult != null 
                    && m_compareControl.CompareResult.Count > 0
                    && !m_compareControl.IsBusy;
            }
        }

        public string Description
        {
            get { return "Invert Selection"; }
        }

        public bool Execute(params object[] args)
        {
            m_compareControl.CompareResultTreeView.ConverSelection();

            return true;
        }

        #endregion

        #region ICaptionProvider Members

        public string Caption
        {
            get { return "Invert Selection"; }
        }

        #endregion
    }

    /// <summary>
    /// Base for merge commands. A subclass chooses what to merge (GetItemsToMerge) and which
    /// direction to merge in (ShouldMergeToRight). This class decides Enabled and passes both
    /// choices to the tree view's Merge.
    /// </summary>
    public abstract class MergeAction : Devart.Common.IoC.IAction
    {
        private readonly Devart.Common.IoC.IocServiceProvider m_serviceProvider;
        private readonly FolderCompareControl m_compareControl;
        /// <summary>
        /// The comparison states that count as mergeable. It is filled once in the constructor, and
        /// the private setter stops subclasses from replacing the list.
        /// </summary>
        private List<ComparisonState> m_supportedStates;

        internal abstract List<ComparisonResultView> GetItemsToMerge();

        internal abstract bool ShouldMergeToRight();

        public MergeAction(
            Devart.Common.IoC.IocServiceProvider serviceProvider, FolderCompareControl compareControl)
        {
            m_serviceProvider = serviceProvider;
            m_compareControl = compareControl;
            // Capacity 4 matches the four states added below. Unknown is not among them, so an
            // item whose state is Unknown never enables a merge.
            this.SupportedStates = new List<ComparisonState>(4);
            this.SupportedStates.Add(ComparisonState.Modified);
            this.SupportedStates.Add(ComparisonState.Identical);
            this.SupportedStates.Add(ComparisonState.OnlyInSource);
            this.SupportedStates.Add(ComparisonState.OnlyInTarget);
        }

        protected FolderCompareControl CompareControl
        {
            get { return m_compareControl; }
        }

        protected List<ComparisonState> SupportedStates
        {
            get { return m_supportedStates; }
            private set { m_supportedStates = value; }
        }

        #region IAction Members

        public bool Enabled
        {
            get
            {
                // Checks run from cheapest to costliest. First, the control must exist and not be
                // busy. Next, both folders must be set. Last, at least one item must have a
                // supported state.
                if (m_compareControl == null || m_compareControl.IsBusy)
                {
                    return false;
                }

                if (string.IsNullOrEmpty(m_compareControl.SourceFolder) || string.IsNullOrEmpty(m_compareControl.TargetFolder))
                {
                    return false;
                }

                // GetItemsToMerge is called on every Enabled query, so the answer follows the
                // current selection or compare result.
                foreach (ComparisonResultView item in GetItemsToMerge())
                {
                    // Items whose result is null are skipped. A single supported item is enough to
                    // enable the merge.
                    if (item.GetResult() != null && this.SupportedStates.Contains(item.GetResult().State))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public string Description
        {
            get { return "Merge items"; }
        }

        public bool Execute(params object[] args)
        {
            // Execute does not check Enabled again. It builds a new item list, so it acts on the
            // items as they are at the moment of the call.
            return m_compareControl.CompareResultTreeView.Merge(GetItemsToMerge(), ShouldMergeToRight());
        }

        #endregion
    }

    /// <summary>
    /// Fixes ShouldMergeToRight to false for both merge-all subclasses. The only difference between
    /// the two subclasses is the bool each one passes to the ComparisonResultView constructor.
    /// </summary>
    public abstract class MergeAllAction : MergeAction
    {
        public MergeAllAction(
            Devart.Common.IoC.IocServiceProvider serviceProvider, FolderCompareControl compareControl)
            : base(serviceProvider, compareControl) {}

        #region MergeAction Members

        internal override bool ShouldMergeToRight()
        {
            return false;
        }

        #endregion
    }

    public class MergeAllToRightAction : MergeAllAction, Devart.Shell.Compare.ICaptionProvider
    {
        public MergeAllToRightAction(
            Devart.Common.IoC.IocServiceProvider serviceProvider, FolderCompareControl compareControl)
            : base(serviceProvider, compareControl) {}

        #region MergeAction Members

        /// <summary>
        /// Wraps the whole root CompareResult in a single view, with true as the second argument.
        /// Enabled therefore tests only the root result's own state.
        /// </summary>
        internal override List<ComparisonResultView> GetItemsToMerge()
        {
            return new List<ComparisonResultView>(new ComparisonResultView[] {
                        new ComparisonResultView(CompareControl.CompareResult, true)});
        }

        #endregion

        #region ICaptionProvider Members

        public string Caption
        {
            get { return "Merge All to Right"; }
        }

        #endregion
    }

    public class MergeAllToLeftAction : MergeAllAction, Devart.Shell.Compare.ICaptionProvider
    {
        public MergeAllToLeftAction(
            Devart.Common.IoC.IocServiceProvider serviceProvider, FolderCompareControl compareControl)
            : base(serviceProvider, compareControl) {}

        #region MergeAction Members

        /// <summary>
        /// Same as the right-hand version, except that the root result is wrapped with false as the
        /// second argument.
        /// </summary>
        internal override List<ComparisonResultView> GetItemsToMerge()
        {
            return new List<ComparisonResultView>(new ComparisonResultView[] {
                        new ComparisonResultView(CompareControl.CompareResult, false)});
        }

        #endregion

        #region ICaptionProvider Members

        public string Caption
        {
            get { return "Merge All to Left"; }
        }
        #endregion
    }
        
    /// <summary>
    /// Selects the closest earlier difference in the tree, wrapping round from the top to the
    /// bottom. Execute is implemented explicitly, so it can only be reached through an IAction
    /// reference.
    /// </summary>
    public class NavigateToPreviousAction : Devart.Common.IoC.IAction
    {
        private readonly FolderCompareControl m_compareControl;

        public NavigateToPreviousAction(FolderCompareControl compareControl)
        {
            m_compareControl = compareControl;
        }

        #region IAction Members

        public bool Enabled
        {
            get
            {
                return m_compareControl.CompareResult != null
                    && m_compareControl.CompareResult.Count > 0
                    && !m_compareControl.IsBusy;
            }
        }

        public string Description
        {
            get { return "Navigate to previous Diff"; }
        }

        bool Devart.Common.IoC.IAction.Execute(object[] args)
        {
            if (m_compareControl != null)
            {
                // Matches files only, and only those whose state is not Identical. Folders and
                // identical files are passed over; Modified, OnlyInSource, OnlyInTarget and
                // Unknown files all match.
                SearchService.MatchFunc method =
                    delegate(FolderComparerResult compareResult)
                                 {
                                     return !compareResult.IsFolder
                                         && !(compareResult.State == ComparisonState.Identical);
                                 };

                // Passing false for the first argument starts at the current selection, or at the
                // root when nothing is selected. The search wraps round the tree and stops when it
                // comes back to its start. True for the second argument walks backward.
                SearchResult result = m_compareControl.SearchHelper.Find(false, true, method);

                // A null result means no file difference was found, or the tree is empty. In that
                // case the selection stays as it is.
                if (result != null)
                {
                    m_compareControl.SearchHelper.GoTo(result);
                }
            }
            
            // Reports success whether or not a difference was found.
            return true;
        }

        #endregion
    }

    /// <summary>
    /// Forward counterpart of NavigateToPreviousAction. It uses the same match rule and the same
    /// wrap-around search, walking down the tree instead of up.
    /// </summary>
    public class NavigateToNextAction : Devart.Common.IoC.IAction
    {
        private readonly FolderCompareControl m_compareControl;

        public NavigateToNextAction(FolderCompareControl compareControl)
        {
            m_compareControl = compareControl;
        }

        #region IAction Members

        public bool Enabled
        {
            get
            {
                return m_compareControl.CompareResult != null
                    && m_compareControl.CompareResult.Count > 0
                    && !m_compareControl.IsBusy;
            }
        }

        public string Description
        {
            get { return "Navigate to next Diff"; }
        }
        
        bool Devart.Common.IoC.IAction.Execute(object[] args)
        {
            if (m_compareControl != null)
            {
                SearchService.MatchFunc method =
                    delegate(FolderComparerResult compareResult)
                                 {
                                     return !compareResult.IsFolder
                                         && !(compareResult.State == ComparisonState.Identical);
                                 };

                // Here false for the second argument searches forward from the selection.
                SearchResult result = m_compareControl.SearchHelper.Find(false, false, method);

                if (result != null)
                {
                    m_compareControl.SearchHelper.GoTo(result);
                }
            }

            return true;
        }

        #endregion
    }

    /// <summary>
    /// Collects messages during an action and shows them together in one message box from
    /// IMessageService. The box lists at most the first 10 messages.
    /// </summary>
    public sealed class LogManager : ILogService
    {
        private readonly Devart.Common.IoC.IocServiceProvider IoC_ServiceProvider;
        private readonly List<string> m_messages;

        public LogManager(Devart.Common.IoC.IocServiceProvider serviceProvider)
        {
            this.IoC_ServiceProvider = serviceProvider;
            m_messages = new List<string>();
        }

        private bool IsMessageContainEmty()
        {
            return m_messages.Count == 0;
        }

        #region ILogService Members

        public void Clear()
        {
            m_messages.Clear();
        }

        public void WriteMessage(string message)
        {
            m_messages.Add(message);
        }

        public void ShowMessages(bool clearMessages)
        {
            // With nothing collected, this returns at once. No service is resolved and no box is
            // shown.
            if (IsMessageContainEmty())
            {
                return;
            }

            // The service is resolved each time this runs. If it is not registered, nothing is
            // shown, but clearMessages is still honoured below.
            Devart.Shell.Compare.IMessageService messageServices = 
                IoC_ServiceProvider.TryResolve<Devart.Shell.Compare.IMessageService>();
            if (messageServices != null)
            {
                System.Text.StringBuilder builder = new System.Text.StringBuilder("During execution of this action, an exception occurred");
                // Adds "s" for more than one message. With 3 messages the header reads
                // "...exceptions occurred:", with 1 message it reads "...exception occurred:".
                if (m_messages.Count > 1)
                {
                    builder.Append('s');
                }

                builder.AppendLine(":");
                List<string> list = m_messages;
                // Shows at most 10 messages. With 12 messages, GetRange copies the first 10 and a
                // final "..." line marks the rest; m_messages itself is not changed.
                bool listBelowMax = list.Count <= 10;
                if (!listBelowMax)
                {
                    list = list.GetRange(0, 10);
                }

                foreach (string str in list)
                {
                    // AppendLine comes before each message. The header is therefore followed by
                    // one blank line, and the text does not end with a trailing newline.
                    builder.AppendLine();
                    builder.Append(str);
                }

                if (!listBelowMax)
                {
                    builder.AppendLine();
                    builder.Append("...");
                }

                messageServices.ShowMessage(builder.ToString(), System.Windows.Forms.MessageBoxIcon.Hand);
            }

            // Without clearMessages, the messages stay and are shown again, together with any new
            // ones, on the next call.
            if (clearMessages)
            {
                Clear();
            }
        }

        #endregion
    } // LogManager class
    
    /// <summary>
    /// An immutable path of node names relative to the compare root. Copies of the struct share one
    /// PathPartList, so a cached full path or hash filled in through one copy is seen by every
    /// copy. Names are compared case-insensitively.
    /// </summary>
    public struct NodePath : IEquatable<NodePath>
    {
        /// <summary>
        /// A read-only wrapper that also holds the caches. Each factory builds a new list and does
        /// not keep it, so the parts never change after construction, and the cached values stay
        /// valid.
        /// </summary>
        private sealed class PathPartList : System.Collections.ObjectModel.ReadOnlyCollection<string>
        {
            private string m_cachedFullPath;
            /// <summary>
            /// Null means the hash has not been worked out yet. A real hash of 0 is still cached
            /// and is not recomputed.
            /// </summary>
            private int? m_cachedGetHashCode;

            public PathPartList(IList<string> list)
                : base(list)
            {
            }

            public string GetCachedFullPath()
            {
                return m_cachedFullPath;
            }

            public void SetCachedFullPath(string value)
            {
                m_cachedFullPath = value;
            }

            public int? GetCachedHash()
            {
                return m_cachedGetHashCode;
            }

            public void SetCachedHash(int? value)
            {
                m_cachedGetHashCode = value;
            }
        }

        /// <summary>
        /// Private, so paths are built only through the static factories, Subpath, or the default
        /// struct value.
        /// </summary>
        private NodePath(List<string> arguments)
        {
            m_pathParts = new PathPartList(arguments);
        }

        #region Properties

        public IList<string> Parts
        {
            get { return m_pathParts; }
        }

        public bool IsEmpty
        {
            get { return this.Parts.Count == 0; }
        }

        /// <summary>
        /// The last part, or an empty string for an empty path. For example, the parts
        /// ["src","a.cs"] give "a.cs".
        /// </summary>
        public string Name
        {
            get
            {
                if (!this.IsEmpty)
                {
                    return this.Parts[this.Parts.Count - 1];
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Joins the parts with backslashes, with no leading or trailing separator, and builds the
        /// string only once. For example, ["src","lib","a.cs"] gives "src\lib\a.cs". An empty path
        /// caches "", which is not null, so it is not rebuilt either.
        /// </summary>
        public string FullPath
        {
            get
            {
                if (m_pathParts.GetCachedFullPath() == null)
                {
                    System.Text.StringBuilder builder = new System.Text.StringBuilder();
                    for (int i = 0; i < this.Parts.Count; i++)
                    {
                        builder.Append(this.Parts[i]);
                        if (i != this.Parts.Count - 1)
                        {
                            builder.Append('\\');
                        }
                    }

                    m_pathParts.SetCachedFullPath(builder.ToString());
                }
                
                return m_pathParts.GetCachedFullPath();
            }
        }

        #endregion

        #region Factory

        /// <summary>
        /// Returns a new path and leaves basePath unchanged. For example, combining "src" with
        /// "a.cs" gives "src\a.cs". additionalPart is added as given, without any check.
        /// </summary>
        public static NodePath Combine(NodePath basePath, string additionalPart)
        {
            List<string> list = new List<string>(basePath.Parts.Count + 1);
            list.AddRange(basePath.Parts);
            list.Add(additionalPart);
            return new NodePath(list);
        }

        /// <summary>
        /// Creates Path for merge or search operations
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static NodePath FromNode(CompareNode node)
        {
            // Passing null as the base means the walk continues up to the root.
            return NodePath.FromNode(node, null);
        }

        /// <summary>
        /// Creates Path for merge or search operations
        /// </summary>
        /// <param name="node"></param>
        /// <param name="baseNode"></param>
        /// <returns></returns>
        public static NodePath FromNode(CompareNode node, CompareNode baseNode)
        {
            // Throws for a null node. A null baseNode is allowed.
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            List<string> list = new List<string>();
            // Walks up through ParentNode, collecting names from the leaf upward. It stops at a
            // node with no parent, so the root's name is never included, and it also stops at
            // baseNode without including it. For example, with root R, then "src", then "a.cs",
            // starting from a.cs collects ["a.cs","src"]. Starting from the root itself gives an
            // empty path. If baseNode is not an ancestor of node, the walk goes all the way to the
            // root.
            for (CompareNode tmp = node; tmp.ParentNode != null && tmp != baseNode; tmp = tmp.ParentNode)
            {
                list.Add(tmp.Name);
            }

            // TrimExcess sets the capacity to the item count, because the list is kept as long as
            // the path exists. Reverse turns the leaf-first order into root-first order.
            list.TrimExcess();
            list.Reverse();
            return new NodePath(list);
        }

        /// <summary>
        /// Drops the last part. For example, "src\a.cs" becomes "src", and an empty path stays
        /// empty.
        /// </summary>
        public static NodePath GetParentPath(NodePath path)
        {
            List<string> arguments = new List<string>(path.Parts);
            if (arguments.Count > 0)
            {
                arguments.RemoveAt(arguments.Count - 1);
            }
            return new NodePath(arguments);
        }

        /// <summary>
        /// Copies length parts starting at index. The check rejects a negative index and any range
        /// that would run past the last part. With 3 parts, index 1 and length 2 give parts 1 and
        /// 2, because 1+2-1 is 2, which is below 3. Index 2 with length 2 throws, because 3 is not
        /// below 3.
        /// </summary>
        public NodePath Subpath(int index, int length)
        {
            if (index < 0 || (length + index - 1 >= this.Parts.Count))
            {
                throw new ArgumentOutOfRangeException("length");
            }

            List<string> list = new List<string>();
            for (int i = index; i < length + index; i++)
            {
                list.Add(this.Parts[i]);
            }

            return new NodePath(list);
        }

        #endregion

        #region Compare paths

        /// <summary>
        /// Paths are equal when they have the same number of parts and each pair of parts matches,
        /// ignoring case under the invariant culture. For example, "Src\A.cs" equals "src\a.cs".
        /// </summary>
        public bool Equals(NodePath other)
        {
            if (this.Parts.Count == other.Parts.Count)
            {
                for (int i = 0; i < this.Parts.Count; i++)
                {
                    if (string.Equals(this.Parts[i], other.Parts[i], StringComparison.InvariantCultureIgnoreCase) == false)
                    {
                        return false;
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Both operators go through Equals(NodePath), so == and != are also case-insensitive.
        /// </summary>
        public static bool operator ==(NodePath first, NodePath second)
        {
            return first.Equals(second);
        }

        public static bool operator !=(NodePath first, NodePath second)
        {
            return !(first == second);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Only a boxed NodePath can be equal. Any other type, and null, give false.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is NodePath && this.Equals((NodePath)obj);
        }

        /// <summary>
        /// The hash comes from the lowercased invariant full path, so paths that differ only in
        /// letter case, which Equals treats as equal, get the same hash. The value is stored in the
        /// shared part list after the first call.
        /// </summary>
        public override int GetHashCode()
        {
            if (m_pathParts.GetCachedHash() == null)
            {
                m_pathParts.SetCachedHash(this.FullPath.ToLowerInvariant().GetHashCode());
            }
            return m_pathParts.GetCachedHash().Value;
        } 

        public override string ToString()
        {
            return this.FullPath;
        }

        #endregion

        #region data
        /// <summary>
        /// Readonly, and the list behind it is never changed, so a NodePath value never changes
        /// after it is built.
        /// </summary>
        private readonly PathPartList m_pathParts;
        #endregion
    }

    #endregion
    #region Actions

    /// <summary>
    /// Both halves of the folder-open command are always enabled and visible. Execute calls
    /// UpdateFolders with IsSource, so the side is decided only by what a subclass returns for that
    /// property.
    /// </summary>
    public class OpenFolderBaseAction : Common.IoC.IAction, Common.IoC.IVisibleAction
    {
        private readonly FolderCompareControl m_compareControl;

        public OpenFolderBaseAction(FolderCompareControl compareControl)
        {
            m_compareControl = compareControl;
        }

        #region IAction Members

        public bool Enabled
        {
            get
            {
                return true;
            }
        }

        public string Description
        {
            get { return "Shows the folder in the compare tree"; }
        }


        /// <summary>
        /// The base returns true, which is the source side. OpenSecondFolderAction overrides it to
        /// return false.
        /// </summary>
        protected virtual bool IsSource
        {
            get
            {
                return true;
            }
        }

        public bool Execute(params object[] args)
        {
            this.m_compareControl.UpdateFolders(this.IsSource);

            return true;
        }

        #region IVisibleAction Members

        public bool Visible
        {
            get { return true; }
        }

        #endregion
        #endregion
    }

    /// <summary>
    /// Opens the source side. It returns true, which is the same value as the base class default.
    /// </summary>
    public class OpenFirstFolderAction : OpenFolderBaseAction
    {
        public OpenFirstFolderAction(FolderCompareControl compareControl)
            : base(compareControl)
        {
        }

        #region OpenFolderAction Members

        protected override bool IsSource
        {
            get
            {
                return true;
            }
        }

        #endregion
    }

    /// <summary>
    /// Shows the selected item, or the root result when nothing is selected, in Windows Explorer,
    /// using the side of the active panel.
    /// </summary>
    public class OpenInExplorerAction : Common.IoC.IAction, Shell.Compare.ICaptionProvider
    {
        private readonly FolderCompareControl m_compareControl;

        public OpenInExplorerAction(FolderCompareControl compareControl)
        {
            m_compareControl = compareControl;
        }

        #region IAction Members

        public bool Enabled
        {
            get
            {
                // Enabled requires a valid compare result and an idle control, checked in that
                // order before the selection is read.
                if (!m_compareControl.ValidateCompareResult())
                {
                    return false;
                }

                if (m_compareControl.IsBusy)
                {
                    return false;
                }

                // One selected item uses that item's result, and no selection uses the root
                // result. Two or more selected items leave result null, which disables the action.
                List<ComparisonResultView> items = m_compareControl.GetNodeDataInActiveSource();

                FolderComparerResult result = null;
                if (items.Count == 1)
                {
                    result = items[0].GetResult();
                }
                else if (items.Count == 0)
                {
                    result = m_compareControl.CompareResult;
                }

                CompareNode node = null;
                if (result != null)
                {
                    // When IsSourcePanelActive is true the source node is used, otherwise the target
                    // node. Execute applies the same rule, so the two must stay in step.
                    node = m_compareControl.IsSourcePanelActive ? result.SourceNode : result.TargetNode;
                }

                // A node of type WaitNode disables the action.
                if ((node as WaitNode) != null)
                {
                    return false;
                }

                // The node must exist and have a non-empty name, or there is nothing to open.
                return node != null && string.IsNullOrEmpty(node.Name) == false;
            }
        }

        public string Description
        {
            get { return "Open Path in Explorer"; }
        }

        /// <summary>
        /// Execute assumes that Enabled has returned true. With several items selected it uses only
        /// the first one.
        /// </summary>
        public bool Execute(params object[] args)
        {
            FolderComparerResult result = null;
            if (m_compareControl.GetNodeDataInActiveSource().Count > 0)
            {
                result = m_compareControl.GetNodeDataInActiveSource()[0].GetResult();
            }
            else
            {
                result = m_compareControl.CompareResult;
            }
            
            // Despite the variable's name, this holds IsSourcePanelActive. True means the source
            // side is used, as in Enabled.
            bool isTargetEnabled = m_compareControl.IsSourcePanelActive;
            CompareNode node = isTargetEnabled ? result.SourceNode : result.TargetNode;
            // If the tree view's ExpandNode returns false, nothing is opened and the action
            // reports failure.
            if (!m_compareControl.CompareResultTreeView.ExpandNode(isTargetEnabled, node, false))
            {
                return false;
            }

            string path = string.Empty;
            if (isTargetEnabled)
            {
                // The text for the path comes from the item source of the same side as the node.
                // Each side gets its own NodePath from the node.
                path = m_compareControl.SourceItemSource.GetText(NodePath.FromNode(node));
            }
            else
            {
                path = m_compareControl.TargetItemSource.GetText(NodePath.FromNode(node));
            }

            if (!string.IsNullOrEmpty(path))
            {
                // A folder is opened directly through the shell. A file is handled by starting
                // explorer.exe with "/select," and the quoted path, which opens the containing
                // folder with the file selected. The quotes keep a path with spaces in one
                // argument.
                if (result.IsFolder)
                {
                    System.Diagnostics.Process.Start(path);
                }
                else
                {
                    System.Diagnostics.Process.Start("explorer.exe", string.Format("/select, \"{0}\"", path));
                }
            }

            return true;
        }

        #endregion

        #region ICaptionProvider Members

        public string Caption
        {
            get { return "Open in Explorer"; }
        }

        #endregion
    }

    /// <summary>
    /// Sets IsSource to false, so Execute updates the target folder instead of the source.
    /// </summary>
    public class OpenSecondFolderAction : OpenFolderBaseAction
    {
        public OpenSecondFolderAction(FolderCompareControl compareControl)
            : base(compareControl)
        {
        }

        #region OpenFolderBaseAction Members

        protected override bool IsSource
        {
            get
            {
                return false;
            }
        }

        #endregion
    }

    /// <summary>
    /// Refreshes both folders by running BrowseAction again, once for the source and once for the
    /// target, each with its current folder path. It is always enabled, and visible once either
    /// folder is set.
    /// </summary>
    public class RefreshAction : Common.IoC.IAction, Common.IoC.IVisibleAction, Shell.Compare.ICaptionProvider
    {
        private readonly FolderCompareControl m_compareControl;

        public RefreshAction(FolderCompareControl compareControl)
        {
            m_compareControl = compareControl;
        }

        #region IAction Members

        public bool Enabled
        {
            get
            {
                return true;
            }
        }

        public string Description
        {
            get { return "Refresh the contents of Folders"; }
        }

        public bool Execute(params object[] args)
        {
            BrowseAction event_handler = m_compareControl.IoC_Actions.GetAction<BrowseAction>();
            // The argument arrays are a side flag followed by the folder path: true with
            // SourceFolder, then false with TargetFolder.
            bool result = event_handler.Execute(new object[] { true, m_compareControl.SourceFolder });
            // The &= operator does not short-circuit, so the target is refreshed even when the
            // source refresh returns false. The action succeeds only if both refreshes do.
            result &= event_handler.Execute(new object[] { false, m_compareControl.TargetFolder });

            return result;
        }

        #endregion

        #region IVisibleAction Members

        public bool Visible
        {
            get
            {
                // Visible as soon as either folder path is non-empty.
                return !string.IsNullOrEmpty(m_compareControl.SourceFolder)
                        || !string.IsNullOrEmpty(m_compareControl.TargetFolder);
            }
        }

        #endregion

        #region ICaptionProvider Members

        public string Caption
        {
            get { return "Refresh"; }
        }

        #endregion
    }

    /// <summary>
    /// Reloads only the results that are selected in the active panel. It is visible only while
    /// something is selected and enabled only while the control is idle.
    /// </summary>
    public class RefreshSelectedAction : Common.IoC.IAction, Common.IoC.IVisibleAction, Shell.Compare.ICaptionProvider
    {
        private readonly FolderCompareControl m_compareControl;

        public RefreshSelectedAction(FolderCompareControl compareControl)
        {
            m_compareControl = compareControl;
        }

        #region IAction Members

        public bool Enabled
        {
            get
            {
                return !m_compareControl.IsBusy;
            }
        }

        public string Description
        {
            get { return "Refresh selected items"; }
        }

        public bool Execute(params object[] args)
        {
            List<FolderComparerResult> compareResults = new List<FolderComparerResult>();
            // The results are collected in selection order. A null result from GetResult is passed
            // on as it is.
            foreach (ComparisonResultView item in m_compareControl.GetNodeDataInActiveSource())
            {
                compareResults.Add(item.GetResult());
            }

            // With an empty selection, RefreshFiles receives an empty list.
            m_compareControl.CompareResultTreeView.RefreshFiles(compareResults);
            
            return true;
        }

        #endregion

        #region ICaptionProvider Members

        public string Caption
        {
            get { return "Refresh Selected"; }
        }

        #endregion

        #region IVisibleAction Members

        public bool Visible
        {
            get { return m_compareControl.GetNodeDataInActiveSource().Count > 0; }
        }

        #endregion
    }

    /// <summary>
    /// Starts an inline rename of the single selected item on the active side. The tree view's
    /// InitRename performs the rename, using the item's result and its IsSwapped flag.
    /// </summary>
    public class RenameAction : Common.IoC.IAction, Shell.Compare.ICaptionProvider
    {
        private readonly FolderCompareControl m_compareControl;

        public RenameAction(FolderCompareControl compareControl)
        {
            m_compareControl = compareControl;
        }

        #region IAction Members

        public bool Enabled
        {
            get
            {
                if (!m_compareControl.ValidateCompareResult())
                {
                    return false;
                }

                if (m_compareControl.IsBusy)
                {
                    return false;
                }
                
                // Reads the control's shared InlineEditBoxService. An edit that is already open
                // disables renaming, which matches StartEdit throwing when an editor is already
                // open.
                if ((m_compareControl.GetService(typeof(InlineEditBoxService)) as InlineEditBoxService).IsInEditing)
                {
                    return false;
                }

                List<ComparisonResultView> selectedItems = m_compareControl.GetNodeDataInActiveSource();

                CompareNode node = null;
                // Only a selection of exactly one item can enable renaming. No selection or
                // several selected items leave node null, which gives false.
                if (selectedItems.Count == 1)
                {
                    // The node is taken from the side of the active panel, which is the same rule
                    // OpenInExplorerAction uses.
                    node = m_compareControl.IsSourcePanelActive ? selectedItems[0].GetResult().SourceNode : selectedItems[0].GetResult().TargetNode;
                }

                if ((node as WaitNode) != null)
                {
                    return false;
                }

                return node != null && string.IsNullOrEmpty(node.Name) == false;
            }
        }

        public string Description
        {
            get { return "Rename file/folder"; }
        }

        public bool Execute(params object[] args)
        {
            // Assumes that Enabled has returned true, which guarantees exactly one selected item.
            ComparisonResultView selectedItem = m_compareControl.GetNodeDataInActiveSource()[0];
            m_compareControl.CompareResultTreeView.InitRename(selectedItem.GetResult(), selectedItem.IsSwapped());
            return true;
        }

        #endregion

        #region ICaptionProvider Members

        public string Caption
        {
            get { return "Rename"; }
        }

        #endregion
    }

    /// <summary>
    /// Records a search hit by path and state instead of by result object. GoTo and CheckAvaliable
    /// look the path up again from the current root.
    /// </summary>
    public class SearchResult
    {
        public SearchResult(FolderComparerResult result)
        {
            // The source node's path is used when it exists, and the target node's path otherwise.
            // When neither exists, the default NodePath is stored.
            if (result.SourceNode != null)
            {
                m_path = NodePath.FromNode(result.SourceNode);
            }
            else if (result.TargetNode != null)
            {
                m_path = NodePath.FromNode(result.TargetNode);
            }
            else
            {
                m_path = new NodePath();
            }

            m_state = result.State;
        }

        public SearchResult(NodePath location, ComparisonState state)
        {
            m_path = location;
            m_state = state;
        }

        public NodePath Location
        {
            get { return m_path; }
        }

        public ComparisonState State
        {
            get { return m_state; }
        }

        private readonly NodePath m_path;
        private readonly ComparisonState m_state;
    }

    /// <summary>
    /// Searches the FolderComparerResult tree in depth-first order for results that match a
    /// caller-supplied predicate. GoTo then selects a found result in the tree view.
    /// </summary>
    public class SearchService
    {
        public delegate bool MatchFunc(FolderComparerResult compareResult);

        private readonly FolderCompareControl m_compareControl;
        /// <summary>
        /// Created on first use by the State property and kept between Find calls.
        /// </summary>
        private SearchState m_searchState;

        public SearchService(FolderCompareControl compareControl)
        {
            m_compareControl = compareControl;
        }

        public SearchState State
        {
            get
            {
                if (m_searchState == null)
                {
                    m_searchState = new SearchState();
                }
                return m_searchState;
            }
        }

        /// <summary>
        /// Has two modes. With isFindAllOperation false, every call starts at the current selection
        /// and wraps round the tree, stopping when it returns to its start. With true, each call
        /// continues from the previous match and stops at the end of the tree. The root itself is
        /// never returned.
        /// </summary>
        public SearchResult Find(bool isFindAllOperation, bool backwardSearch, MatchFunc matchFunc)
        {
            // An empty tree returns null before matchFunc is checked, so a null predicate only
            // throws when there are results to search.
            if (m_compareControl.CompareResult == null || m_compareControl.CompareResult.Count == 0)
            {
                return null;
            }

            if (matchFunc == null)
            {
                throw new ArgumentNullException("matchFunc");
            }

            // On the first search, the starting point is recorded: the root in find-all mode, and
            // the selected node otherwise.
            if (this.State.IsFirstSearch)
            {
                if (isFindAllOperation)
                {
                    this.State.PreviousResult = m_compareControl.CompareResult;
                }
                else
                {
                    this.State.PreviousResult = m_compareControl.SelectedNode;
                }
            }

            FolderComparerResult compareResult = null;
            // Find-all continues from the last match in State. The other mode starts from the live
            // selection on every call.
            if (isFindAllOperation)
            {
                compareResult = this.State.PreviousResult;
            }
            else
            {
                compareResult = m_compareControl.SelectedNode;
            }

            // With no selection, or no stored result, the search starts at the root.
            if (compareResult == null)
            {
                compareResult = m_compareControl.CompareResult;
            }

            // The first step moves off the start. In the wrap-around mode the start is reached
            // again only at the end of the loop, where it stops the search without being tested,
            // so the selected item is never returned as its own next match.
            FolderComparerResult temp = backwardSearch ? Prev(compareResult, isFindAllOperation) : Next(compareResult, isFindAllOperation);
            while (temp != null)
            {
                // The root stands for the whole comparison and is never offered to the predicate.
                if (temp != m_compareControl.CompareResult)
                {
                    if (Match(temp, matchFunc))
                    {
                        // A match becomes the new starting point for the next find-all call.
                        this.State.PreviousResult = temp;
                        this.State.IsFirstSearch = false;

                        return new SearchResult(temp);
                    }
                }
                temp = backwardSearch ? Prev(temp, isFindAllOperation) : Next(temp, isFindAllOperation);

                // stop when the starting node is reached again
                if ((false == isFindAllOperation) && ReferenceEquals(compareResult, temp))
                {
                    // Only the wrap-around mode stops here. Find-all ends when Next or Prev
                    // returns null at the edge of the tree.
                    break;
                }
            }

            return null;
        }

        /// <summary>
        /// Looks the path up from the root and selects the result it finds. A path that no longer
        /// exists is ignored without selecting anything.
        /// </summary>
        public void GoTo(SearchResult result)
        {
            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            FolderComparerResult temp = InternalFind(m_compareControl.CompareResult, result.Location);
            if (temp == null)
            {
                return;
            }

            m_compareControl.CompareResultTreeView.SelectNode(temp);
        }

        /// <summary>
        /// True only if the path still resolves to a result and the root's ContainsInDepth confirms
        /// that the result is in the tree.
        /// </summary>
        public bool CheckAvaliable(SearchResult result)
        {
            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            FolderComparerResult node = InternalFind(m_compareControl.CompareResult, result.Location);
            if (node == null)
            {
                return false;
            }

            return m_compareControl.CompareResult.ContainsInDepth(node);
        }

        private bool Match(FolderComparerResult compareResult, MatchFunc matchFunc)
        {
            return matchFunc(compareResult);
        }

        /// <summary>
        /// Searches depth-first in pre-order. A result is tested first by its source path and then
        /// by its target path, then its children are searched in order, and the first hit wins.
        /// NodePath equality ignores case. A NodePath is rebuilt for each side of every result
        /// visited.
        /// </summary>
        private FolderComparerResult InternalFind(FolderComparerResult compareResult, NodePath location)
        {
            if (compareResult.SourceNode != null && NodePath.FromNode(compareResult.SourceNode) == location)
            {
                return compareResult;
            }
            else if (compareResult.TargetNode != null && NodePath.FromNode(compareResult.TargetNode) == location)
            {
                return compareResult;
            }
            else
            {
                foreach (FolderComparerResult result in compareResult)
                {
                    FolderComparerResult resultByCurrentLocation = InternalFind(result, location);
                    if (resultByCurrentLocation != null)
                    {
                        return resultByCurrentLocation;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the pre-order successor. A result with children goes to its first child.
        /// Otherwise the method climbs while the current result is its parent's last child, then
        /// goes to the next sibling. For example, with root R having children A (which holds a1)
        /// and B: Next(a1) is B. Next(B) climbs to R, which returns R in the wrap-around mode and
        /// null in find-all.
        /// </summary>
        private FolderComparerResult Next(FolderComparerResult compareResult, bool isFindAllOperation)
        {
            if (compareResult.HasChildren)
            {
                return compareResult[0];
            }

            while (compareResult.Parent != null && compareResult.Parent.IndexOf(compareResult) >= compareResult.Parent.Count - 1)
            {
                compareResult = compareResult.Parent;
            }

            if (compareResult.Parent == null)
            {
                // Returning the root lets the wrap-around loop go on, because the next call then
                // steps from the root to its first child.
                if (compareResult.HasChildren && !isFindAllOperation)
                {
                    return compareResult;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return compareResult.Parent[compareResult.Parent.IndexOf(compareResult) + 1];
            }
        }

        /// <summary>
        /// Returns the pre-order predecessor, the mirror image of Next. Using the tree of the Next
        /// example: Prev(B) is a1, the deepest last descendant of A; Prev(a1) is A; Prev(A) is R.
        /// Prev(R) gives B in the wrap-around mode and null in find-all.
        /// </summary>
        private FolderComparerResult Prev(FolderComparerResult compareResult, bool isFindAllOperation)
        {
            if (compareResult.Parent != null)
            {
                // A first child steps back to its parent, which comes just before it in pre-order.
                if (compareResult.Parent.IndexOf(compareResult) == 0)
                {
                    return compareResult.Parent;
                }
            }

            if (compareResult.Parent == null)
            {
                // At the root, the wrap-around mode moves on to the last descendant of the whole
                // tree, and find-all stops. The empty loop goes down through last children until
                // it reaches a result without children.
                FolderComparerResult returnValue = (compareResult.HasChildren && !isFindAllOperation) ? compareResult[compareResult.Count - 1] : null;
                for (; returnValue != null && returnValue.HasChildren; returnValue = returnValue[returnValue.Count - 1])
                {
                }

                return returnValue;
            }

            // Otherwise the predecessor is the previous sibling's deepest last descendant. The
            // empty loop goes down through last children to reach it.
            FolderComparerResult result = compareResult.Parent[compareResult.Parent.IndexOf(compareResult) - 1];
            for (; result.HasChildren; result = result[result.Count - 1])
            {
            }

            return result;
        }
    }

    /// <summary>
    /// Holds the search progress that SearchService keeps between Find calls: whether a starting
    /// point has been recorded yet, and the last match or start.
    /// </summary>
    public class SearchState
    {
        public SearchState()
        {
            // A new state always begins as a first search with no previous result, so the first
            // Find records its starting point.
            this.IsFirstSearch = true;
            this.PreviousResult = null;
        }

        public bool IsFirstSearch
        {
            get
            {
                return m_isFirstSearch;
            }
            set
            {
                m_isFirstSearch = value;
            }
        }

        public FolderComparerResult PreviousResult
        {
            get
            {
                return m_prevResult;
            }
            set
            {
                m_prevResult = value;
            }
        }

        private bool m_isFirstSearch;
        private FolderComparerResult m_prevResult;
    }

    /// <summary>
    /// Selects every file that exists only in the target. SelectBaseAction switches to the target
    /// panel first when the source panel is active.
    /// </summary>
    public class SelectAddedAction : SelectBaseAction
    {
        public SelectAddedAction(FolderCompareControl compareControl)
            : base(compareControl) { }

        #region SelectAllOperation Members

        protected override ComparisonState StateToSelect
        {
            get
            {
                return ComparisonState.OnlyInTarget;
            }
        }

        #endregion

        public override string Description
        {
            get { return "Select all added items"; }
        }
    }

    /// <summary>
    /// Selects every item through the tree view. It is enabled whenever the control's
    /// ValidateCompareResult succeeds; it does not check the busy flag.
    /// </summary>
    public class SelectAllAction : Common.IoC.IAction, Shell.Compare.ICaptionProvider
    {
        private readonly FolderCompareControl m_compareControl;

        public SelectAllAction(FolderCompareControl compareControl)
        {
            m_compareControl = compareControl;
        }

        #region IAction Members

        public bool Enabled
        {
            get
            {
                return m_compareControl.ValidateCompareResult();
            }
        }

        public string Description
        {
            get { return "Select all items"; }
        }

        public bool Execute(params object[] args)
        {
            m_compareControl.CompareResultTreeView.SelectAll();

            return true;
        }

        #endregion

        #region ICaptionProvider Members

        public string Caption
        {
            get { return "Select All"; }
        }

        #endregion
    }
        
    /// <summary>
    /// Base for the commands that select by state. Execute selects every file, never a folder,
    /// whose result state equals StateToSelect. For the two one-sided states it first switches to
    /// the panel where those files exist.
    /// </summary>
    public class SelectBaseAction : Common.IoC.IAction, Shell.Compare.ICaptionProvider
    {
        private readonly FolderCompareControl m_compareControl;

        public SelectBaseAction(FolderCompareControl compareControl)
        {
            m_compareControl = compareControl;
        }

        #region SelectAllOperation Members

        /// <summary>
        /// The base returns Unknown, so a plain SelectBaseAction selects files whose state is
        /// Unknown.
        /// </summary>
        protected virtual ComparisonState StateToSelect
        {
            get
            {
                return ComparisonState.Unknown;
            }
        }

        #endregion

        #region IAction Members

        public bool Enabled
        {
            get
            {
                return m_compareControl.CompareResult != null
                    && m_compareControl.CompareResult.Count > 0
                    && !m_compareControl.IsBusy;
            }
        }

        public virtual string Description
        {
            get { return "Select all items"; }
        }

        public bool Execute(params object[] args)
        {
            if (m_compareControl != null)
            {
                // OnlyInSource needs the source panel and OnlyInTarget needs the target panel. Any
                // other state is selected on whichever panel is already active.
                if (this.StateToSelect == ComparisonState.OnlyInSource)
                {
                    this.ToggleTreeViewSideIfNeed(true);
                }
                if (this.StateToSelect == ComparisonState.OnlyInTarget)
                {
                    this.ToggleTreeViewSideIfNeed(false);
                }

                // The predicate requires an exact state match, and it rejects null views, folders
                // and views without a result.
                m_compareControl.CompareResultTreeView.SelectAllExact(
                    delegate(ComparisonResultView item)
                    {
                        return item != null
                            && item.IsFolder() == false
                            && item.GetResult() != null
                            && item.GetResult().State == this.StateToSelect;
                    }
                );
            }

            return true;
        }

        /// <summary>
        /// Does nothing when the requested side is already active. Otherwise it clears the current
        /// selection before switching, so no selection is carried over from the other panel.
        /// </summary>
        private void ToggleTreeViewSideIfNeed(bool isSourceSide)
        {
            if (m_compareControl.IsSourcePanelActive != isSourceSide)
            {
                m_compareControl.CompareResultTreeView.ClearSelectItems();
                m_compareControl.SwitchActiveFolder(isSourceSide);
            }
        }

        #endregion

        #region ICaptionProvider Members

        /// <summary>
        /// The caption is the same as Description, so a subclass that overrides Description changes
        /// its menu caption as well.
        /// </summary>
        public string Caption
        {
            get { return this.Description; }
        }

        #endregion
    }

    /// <summary>
    /// Selects every file marked Modified on the panel that is currently active, without switching
    /// sides.
    /// </summary>
    public class SelectModifiedAction : SelectBaseAction
    {
        public SelectModifiedAction(FolderCompareControl compareControl)
            : base(compareControl) { }

        #region SelectAllOperation Members

        protected override ComparisonState StateToSelect
        {
            get
            {
                return ComparisonState.Modified;
            }
        }

        #endregion

        public override string Description
        {
            get { return "Select all modified items"; }
        }
    }

    /// <summary>
    /// Selects every file that exists only in the source, switching to the source panel first if
    /// needed.
    /// </summary>
    public class SelectRemovedAction : SelectBaseAction
    {
        public SelectRemovedAction(FolderCompareControl compareControl)
            : base(compareControl) { }

        #region SelectAllOperation Members

        protected override ComparisonState StateToSelect
        {
            get
            {
                return ComparisonState.OnlyInSource;
            }
        }

        #endregion

        public override string Description
        {
            get { return "Select all removed items"; }
        }
    }

    /// <summary>
    /// Toggles the Modified Date column option on each Execute, and is always enabled. Latched
    /// reports the option's current value, so the command shows as checked while the column is
    /// shown.
    /// </summary>
    public class ShowDateColumnAction : Common.IoC.IAction, Common.IoC.ILatchedAction
    {
        private readonly FolderCompareControl m_compareControl;

        public ShowDateColumnAction(FolderCompareControl compareControl)
        {
            m_compareControl = compareControl;
        }

        #region IAction Members

        public bool Enabled
        {
            get 
            { 
                return true; 
            }
        }

        public string Description
        {
            get { return "Show/Hide the Modified Date column"; }
        }

        public bool Execute(params object[] args)
        {
            m_compareControl.Options.IsShowModifiedDateColumn = !m_compareControl.Options.IsShowModifiedDateColumn;
            return true;
        }

        public bool Latched
        {
            get
            {
                return m_compareControl.Options.IsShowModifiedDateColumn;
            }
        }

        #endregion
    }

    /// <summary>
    /// Describes the Name column toggle, which is always disabled and always reports itself as
    /// latched, or on. Execute changes nothing and returns true.
    /// </summary>
    public class ShowNameColumnAction : Common.IoC.IAction, Common.IoC.ILatchedAction
    {
        private readonly FolderCompareControl m_compareControl;

        public ShowNameColumnAction(FolderCompareControl compareControl)
        {
            m_compareControl = compareControl;
        }

        #region IAction Members

        public bool Enabled
        {
            get { return false; }
        }

        public string Description
        {
            get { return "Show/Hide the Name column"; }
        }

        public bool Execute(params object[] args)
        {
            return true;
        }

        public bool Latched
        {
            get { return true; }
        }

        #endregion
    }

    #endregion
}
