/*
 * Hosts a multi-pane file comparison as a shell document and links it to the shell's
 * active-document tracking. Its FileCompareControl, looked up from the document's service provider
 * on each use, supplies the units and the active unit that most members work on. Construction
 * subscribes to shell and control events and Dispose removes the same handlers; activation flows
 * both ways, from the control's unit to the shell and from the shell back to the unit's editor.
 * Save and OnDocumentClosing share _mergeProcessing so that a failed save blocks the next close.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.CodeCompare;
using Devart.CodeCompare.Studio;
using Devart.CodeEditor;
using Devart.Common;
using Devart.Common.IoC;
using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Devart.Shell.Utils;

sealed class FileCompareDocument : CompareDocumentBase, IFileCompareDocument, ITabProcessing
{
  #region Constructors

  /// <summary>
  /// Passes the activation group to the base. If no FileCompareControl can be resolved yet, the
  /// unit-activation handler is simply not attached; Dispose repeats the same check when detaching.
  /// </summary>
  public FileCompareDocument(string file, IHierarchy hierarchy, INode node, string textEncoding)
    : base(file, hierarchy, node, textEncoding, CommandGroups.GetActivationGroup())
  {
    ServiceManager.Documents.DocumentActivated += OnDocumentActivated;
    ServiceManager.Documents.DocumentClosing += OnDocumentClosing;
    if (GetFileCompareControl() != null)
      GetFileCompareControl().ComparedUnitActivated += OnComparedUnitActivated;
  }

  #endregion

  /// <summary>
  /// Set by Save when an editor refuses to save and consumed by OnDocumentClosing, which cancels
  /// the next close of this document and clears it again.
  /// </summary>
  private bool _mergeProcessing;

  public string[] GetComparedFilePaths()
  {
    List<string> list = new List<string>();
    // Only FileCompareUnit entries contribute a path, in container order; other unit kinds are
    // skipped, so the array can be shorter than the unit count.
    foreach (CompareUnit unit in CurrentFileCompareFileUnits)
    {
      if (unit is FileCompareUnit)
        list.Add(((FileCompareUnit)unit).ComparedFile.File);
    }
    return list.ToArray();
  }


  #region Private properies

  public override int ImageId
  {
    get { return 10000; }
  }

  internal FileCompareControl GetFileCompareControl()
  {
    // Resolved afresh on every call, so each property below re-queries the provider; null means
    // the provider cannot supply a control.
    if (GetServiceProvider().CanResolve(typeof(FileCompareControl)))
      return GetServiceProvider().Resolve<FileCompareControl>();
    return null;
  }

  /// <summary>
  /// Both this and CurrentFileCompareFileUnits yield null when no control can be resolved.
  /// </summary>
  private CompareUnit FileCompareActiveUnit
  {
    get
    {
      if (GetFileCompareControl() == null)
        return null;

      return GetFileCompareControl().ActiveUnit;
    }
  }

  private UnitsContainer CurrentFileCompareFileUnits
  {
    get
    {
      if (GetFileCompareControl() == null)
        return null;

      return GetFileCompareControl().UnitsContainer;
    }
  }

  #endregion Private properies

  #region Private Methods

  protected override string GetHelpTopic()
  {
    return OnlineDocumentationHelper.FileCompareHelpUrl;
  }

  #endregion Private Methods

  #region IDocument Members

  public override object UndoManager
  {
    get 
    {
      // Prefers the undo history of the active unit's editor document and falls back to the base
      // one when there is no unit or its editor has no document.
      if (FileCompareActiveUnit != null)
      {
        var document = FileCompareActiveUnit.Editor.Document;
        if (document != null)
          return document.UndoManager;
      }

      return base.UndoManager;
    }
  }

  public override void GetFormatList(System.Collections.IList formats, ref int defaultFormat)
  {
    // Inserting at index 0 puts this filter ahead of any formats already in the list, and
    // defaultFormat points at it.
    formats.Insert(0, CodeCompareSR.FileCompareFileFilter);
    defaultFormat = 0;
  }

  public override void Save()
  {
    // Cleared first so a fully successful save also removes an earlier failure. Units are saved in
    // order and the loop stops at the first editor whose Save(false) fails: with three modified
    // units where the second fails, the first is saved, the third is left untouched and the flag
    // stays true.
    _mergeProcessing = false;
    foreach (CompareUnit unit in CurrentFileCompareFileUnits)
    {
      if (unit.Editor is ISavableEditor && unit.Editor.Modified)
      {
        if (!((ISavableEditor)unit.Editor).Save(false))
        {
          _mergeProcessing = true;
          return;
        }
      }
    }
  }

  #endregion

  #region InitBase Members

  /// <summary>
  /// The view shares this document's own service provider.
  /// </summary>
  protected override IocDocumentView CreateView()
  {
    return new StructureNavigatorHost(GetServiceProvider());
  }

  protected override void RegisterServices()
  {
    // Base registrations go in first; this document is added as an instance for
    // IFileCompareDocument, while the other entries map an interface or type to an implementation
    // type for the provider to build.
    base.RegisterServices();
    GetServiceProvider().Add(typeof (IFileCompareDocument), this);
    GetServiceProvider().Add(typeof(IComparableHostFactory), typeof(ComparableHostFactory));
    GetServiceProvider().Add(typeof(StudioDragDropService), typeof(StudioDragDropService));
    GetServiceProvider().Add(typeof(IFileObserver), typeof(StudioFileObserver));
    GetServiceProvider().Add(typeof(ILanguageObtainService), typeof(LanguageParserResolver));
    GetServiceProvider().Add(typeof(IStudioFilesHelper), typeof(StudioFilesHelper));
  }

  protected override void RegisterActions(IActionService actionService)
  {
    // These language actions are the same types ConfigureActionRegistry maps to commands;
    // ActionRegistry.GetAction2 asks the action service for them by type.
    actionService.RegisterAction<ChooseLanguageAction>();
    actionService.RegisterAction<ChooseCSharpLanguageAction>();
    actionService.RegisterAction<ChooseCppLanguageAction>();
    actionService.RegisterAction<ChooseCSSLanguageAction>();
    actionService.RegisterAction<ChooseHTMLLanguageAction>();
    actionService.RegisterAction<ChooseJavaLanguageAction>();
    actionService.RegisterAction<ChooseJavaScriptLanguageAction>();
    actionService.RegisterAction<ChoosePascalLanguageAction>();
    actionService.RegisterAction<ChoosePHPLanguageAction>();
    actionService.RegisterAction<ChooseSQLLanguageAction>();
    actionService.RegisterAction<ChooseTextLanguageAction>();
    actionService.RegisterAction<ChooseVisualBasicLanguageAction>();
    actionService.RegisterAction<ChooseXMLLanguageAction>();
  }

  protected override void ConfigureActionRegistry(ActionRegistry actionRegistry)
  {
    // Each id and group pair may be registered only once, since ActionRegistry stores them with
    // Dictionary.Add. All commands here use the registry's default execute and status handlers
    // except the language chooser.
    actionRegistry.RegisterAction(typeof(CycleInputFocusByTabAction), StringLookup.hn(-326489459), CommandGroups.GetFileCompareGroup());

    actionRegistry.RegisterAction(typeof(ToggleUnchangedRegionsAction), StringLookup.hn(-326495219), CommandGroups.GetTextCompareGroup());

    actionRegistry.RegisterAction(typeof(SwapLeftRightAction), StringLookup.hn(-326495196), CommandGroups.GetTextCompareGroup());
    actionRegistry.RegisterAction(typeof(SwapLeftCenterAction), StringLookup.hn(-326495160), CommandGroups.GetTextCompareGroup());
    actionRegistry.RegisterAction(typeof(SwapRightCenterAction), StringLookup.hn(-326495107), CommandGroups.GetTextCompareGroup());

    actionRegistry.RegisterAction(typeof(ActivateFirstAction), StringLookup.hn(-326489432), CommandGroups.GetFileCompareGroup());
    actionRegistry.RegisterAction(typeof(ActivateSecondAction), StringLookup.hn(-326489380), CommandGroups.GetFileCompareGroup());
    actionRegistry.RegisterAction(typeof(ActivateThirdAction), StringLookup.hn(-326489407), CommandGroups.GetFileCompareGroup());

    actionRegistry.RegisterAction(typeof(ActivateFirstPathAction), StringLookup.hn(-326489355), CommandGroups.GetFileCompareGroup());
    actionRegistry.RegisterAction(typeof(ActivateSecondPathAction), StringLookup.hn(-326489571), CommandGroups.GetFileCompareGroup());
    actionRegistry.RegisterAction(typeof(ActivateThirdPathAction), StringLookup.hn(-326489594), CommandGroups.GetFileCompareGroup());

    actionRegistry.RegisterAction(typeof(NavigateToNextAction), StringLookup.hn(-326489554), CommandGroups.GetFileCompareGroup());
    actionRegistry.RegisterAction(typeof(NavigateToPreviousAction), StringLookup.hn(-326489505), CommandGroups.GetFileCompareGroup());

    actionRegistry.RegisterAction(typeof(SynchronizeScrollbarsAction), StringLookup.hn(-326489532), CommandGroups.GetFileCompareGroup());

    actionRegistry.RegisterAction(typeof(StructureComparisonAction), StringLookup.hn(-326489504), CommandGroups.GetFileCompareGroup());
    actionRegistry.RegisterAction(typeof(IgnoreWhitespacesAction), StringLookup.hn(-326488201), CommandGroups.GetFileCompareGroup());
    actionRegistry.RegisterAction(typeof(IgnoreCommentsAction), StringLookup.hn(-326488417), CommandGroups.GetFileCompareGroup());
    actionRegistry.RegisterAction(typeof(IgnoreLineBreaksAction), StringLookup.hn(-326488444), CommandGroups.GetFileCompareGroup());
    actionRegistry.RegisterAction(typeof(IgnoreCaseAction), StringLookup.hn(-326488405), CommandGroups.GetFileCompareGroup());

    actionRegistry.RegisterAction(typeof(SimilarLinesDetectionAction), StringLookup.hn(-326488084), CommandGroups.GetFileCompareGroup());

    actionRegistry.RegisterAction(typeof(SymbolComparisonBySymbolAction), StringLookup.hn(-326489718), CommandGroups.GetFileCompareGroup());
    actionRegistry.RegisterAction(typeof(FileComparisonByWordAction), StringLookup.hn(-326489656), CommandGroups.GetFileCompareGroup());
    actionRegistry.RegisterAction(typeof(FileComparisonByLineAction), StringLookup.hn(-326489686), CommandGroups.GetFileCompareGroup());

    // The language chooser gets its own handlers because executing needs the chosen item's text
    // and the status pass must fill and select list items, which the default handlers do not do.
    actionRegistry.RegisterActionWithHandlers(typeof(ChooseLanguageAction), StringLookup.hn(-326489610), CommandGroups.GetFileCompareGroup(), Execute_ChooseLanguageAction, Status_ChooseLanguageAction);
    actionRegistry.RegisterAction(typeof(ChooseCSharpLanguageAction), StringLookup.hn(-326489829), CommandGroups.GetFileCompareGroup());
    actionRegistry.RegisterAction(typeof(ChooseCppLanguageAction), StringLookup.hn(-326489850), CommandGroups.GetFileCompareGroup());
    actionRegistry.RegisterAction(typeof(ChooseCSSLanguageAction), StringLookup.hn(-326489810), CommandGroups.GetFileCompareGroup());
    actionRegistry.RegisterAction(typeof(ChooseHTMLLanguageAction), StringLookup.hn(-326489770), CommandGroups.GetFileCompareGroup());
    actionRegistry.RegisterAction(typeof(ChooseJavaLanguageAction), StringLookup.hn(-326489729), CommandGroups.GetFileCompareGroup());
    actionRegistry.RegisterAction(typeof(ChooseJavaScriptLanguageAction), StringLookup.hn(-326489960), CommandGroups.GetFileCompareGroup());
    actionRegistry.RegisterAction(typeof(ChoosePascalLanguageAction), StringLookup.hn(-326489977), CommandGroups.GetFileCompareGroup());
    actionRegistry.RegisterAction(typeof(ChoosePHPLanguageAction), StringLookup.hn(-326489950), CommandGroups.GetFileCompareGroup());
    actionRegistry.RegisterAction(typeof(ChooseSQLLanguageAction), StringLookup.hn(-326489910), CommandGroups.GetFileCompareGroup());
    actionRegistry.RegisterAction(typeof(ChooseTextLanguageAction), StringLookup.hn(-326489870), CommandGroups.GetFileCompareGroup());
    actionRegistry.RegisterAction(typeof(ChooseVisualBasicLanguageAction), StringLookup.hn(-326490085), CommandGroups.GetFileCompareGroup());
    actionRegistry.RegisterAction(typeof(ChooseXMLLanguageAction), StringLookup.hn(-326490053), CommandGroups.GetFileCompareGroup());

    actionRegistry.RegisterAction(typeof(MergeReplaceToLeftAction), StringLookup.hn(-326495133), CommandGroups.GetTextCompareGroup());
    actionRegistry.RegisterAction(typeof(MergeReplaceToRightAction), StringLookup.hn(-326489193), CommandGroups.GetTextCompareGroup());
    actionRegistry.RegisterAction(typeof(MergeReplaceAllToLeftAction), StringLookup.hn(-326489156), CommandGroups.GetTextCompareGroup());
    actionRegistry.RegisterAction(typeof(MergeReplaceAllToRightAction), StringLookup.hn(-326489181), CommandGroups.GetTextCompareGroup());

    actionRegistry.RegisterAction(typeof(MergeInsertBeforeToLeftAction), StringLookup.hn(-326490077), CommandGroups.GetFileCompareGroup());
    actionRegistry.RegisterAction(typeof(MergeInsertBeforeToRightAction), StringLookup.hn(-326490036), CommandGroups.GetFileCompareGroup());
    actionRegistry.RegisterAction(typeof(MergeInsertAfterToLeftAction), StringLookup.hn(-326489994), CommandGroups.GetFileCompareGroup());
    actionRegistry.RegisterAction(typeof(MergeInsertAfterToRightAction), StringLookup.hn(-326488162), CommandGroups.GetFileCompareGroup());
    actionRegistry.RegisterAction(typeof(MergeRemoveCurrentBlockAction), StringLookup.hn(-326488185), CommandGroups.GetFileCompareGroup());

    actionRegistry.RegisterAction(typeof(LeftCenterRightViewModeAction), StringLookup.hn(-326488160), CommandGroups.GetFileCompareGroup());
    actionRegistry.RegisterAction(typeof(CenterRightViewModeAction), StringLookup.hn(-326488299), CommandGroups.GetFileCompareGroup());
    actionRegistry.RegisterAction(typeof(LeftCenterViewModeAction), StringLookup.hn(-326488257), CommandGroups.GetFileCompareGroup());
    actionRegistry.RegisterAction(typeof(LeftRightViewModeAction), StringLookup.hn(-326488232), CommandGroups.GetFileCompareGroup());
    actionRegistry.RegisterAction(typeof(LeftRightBottomViewModeAction), StringLookup.hn(-326488114), CommandGroups.GetFileCompareGroup());
    actionRegistry.RegisterAction(typeof(HorizontalLayoutAction), StringLookup.hn(-326488256), CommandGroups.GetFileCompareGroup());

    actionRegistry.RegisterAction(typeof(StartRefreshAction), StringLookup.hn(-326495183), CommandGroups.GetTextCompareGroup());
    actionRegistry.RegisterAction(typeof(OpenFirstFileAction), StringLookup.hn(-326489141), CommandGroups.GetTextCompareGroup());
    actionRegistry.RegisterAction(typeof(OpenSecondFileAction), StringLookup.hn(-326489089), CommandGroups.GetTextCompareGroup());
    actionRegistry.RegisterAction(typeof(OpenThirdFileAction), StringLookup.hn(-326489116), CommandGroups.GetTextCompareGroup());

    actionRegistry.RegisterAction(typeof(AcceptResultAction), StringLookup.hn(-326489336), CommandGroups.GetMergeGroup());
    actionRegistry.RegisterAction(typeof(AcceptTheirsAction), StringLookup.hn(-326489285), CommandGroups.GetMergeGroup());
    actionRegistry.RegisterAction(typeof(AcceptMineAction), StringLookup.hn(-326489298), CommandGroups.GetMergeGroup());
    actionRegistry.RegisterAction(typeof(AcceptBaseAction), StringLookup.hn(-326489249), CommandGroups.GetMergeGroup());

    actionRegistry.RegisterAction(typeof(NavigateToNextConflictAction), StringLookup.hn(-326489280), CommandGroups.GetMergeGroup());
    actionRegistry.RegisterAction(typeof(NavigateToPreviousConflictAction), StringLookup.hn(-326489229), CommandGroups.GetMergeGroup());

    actionRegistry.RegisterAction(typeof(ShowBaseFileAction), StringLookup.hn(-326489446), CommandGroups.GetMergeGroup());
  }

  #endregion InitBase Members

  #region Private Methods

  protected override void Dispose(bool disposing)
  {
    // Detaches exactly the handlers the constructor attached; otherwise the shell's document
    // events would keep a reference to this instance and keep calling it after disposal.
    if (disposing)
    {
      ServiceManager.Documents.DocumentActivated -= OnDocumentActivated;
      ServiceManager.Documents.DocumentClosing -= OnDocumentClosing;
      if (GetFileCompareControl() != null)
        GetFileCompareControl().ComparedUnitActivated -= OnComparedUnitActivated;
    }
    base.Dispose(disposing);
  }

  private void Execute_ChooseLanguageAction(ICommand sender, ref CommandStatus status, object tag)
  {
    // Looks the action up through the ActionRegistry resolved from this document's provider, by
    // the command's own Name and Group, and hands it the command's Text as the chosen language.
    var chooseAction = (ChooseLanguageAction)GetServiceProvider().Resolve<ActionRegistry>().GetAction2(sender.Name, sender.Group);
    if (chooseAction == null)
    {
      status = CommandStatus.Unknown;
      return;
    }

    chooseAction.Execute(sender.Text);
    status = CommandStatus.Done;
  }

  private void Status_ChooseLanguageAction(ICommand sender, ref CommandStatus status, object tag)
  {
    var chooseAction = (ChooseLanguageAction)GetServiceProvider().Resolve<ActionRegistry>().GetAction2(sender.Name, sender.Group);
    sender.Enabled = chooseAction.Enabled;

    IListCommand listCommand = sender as IListCommand;
    // Items are filled only while the list is empty, so the language list is copied on the first
    // status pass; every later pass only moves SelectedIndex to the current language.
    if (listCommand != null && listCommand.Items.Count == 0)
    {
      foreach (string lang in chooseAction.LanguageList)
        listCommand.Items.Add(lang);
    }

    if (listCommand != null)
      listCommand.SelectedIndex = chooseAction.CurrentLanguageIndex;
    status = CommandStatus.Done;
  }

  #endregion Private Methods

  #region Events

  private void OnComparedUnitActivated(object sender, EventArgs e)
  {
    // Mirrors a unit switch inside the control into the shell: the unit's editor document becomes
    // the active document, and the inequality check skips the assignment when it is already
    // active.
    if (FileCompareActiveUnit != null)
    {
      IDocument document = FileCompareActiveUnit.Editor.Document;
      if (document != null && ServiceManager.Documents.ActiveDocument != document)
        ServiceManager.Documents.ActiveDocument = document;
    }
  }

  private void OnDocumentActivated(IDocument sender)
  {
    try
    {
      // Reacts only when this compare document itself is activated, so the inner editor documents
      // it activates in turn are ignored here. The editor is focused unless the active unit is a
      // FileCompareUnit showing its browse control.
      if (FileCompareActiveUnit != null && sender == this)
      {
        IDocument activeDocument = FileCompareActiveUnit.Editor.Document;
        if (ServiceManager.Documents.ActiveDocument != activeDocument && activeDocument != null)
        {
          ServiceManager.Documents.ActiveDocument = activeDocument;
          var fileEditUnit = FileCompareActiveUnit as FileCompareUnit;
          if (fileEditUnit == null || !fileEditUnit.IsActiveBrowseControl)
            FileCompareActiveUnit.Editor.Activate();
        }
      }
    }
    catch (Exception exception)
    {
      // Errors are shown through IOperationFailedProvider when one can be resolved, otherwise
      // traced; they are not rethrown into the shell's event.
      IOperationFailedProvider provider = GlobalServices.ServiceProvider.TryResolve<IOperationFailedProvider>();
      if (provider != null)
        provider.ShowError(StringLookup.hn(-326490829), exception);
      else
        Tracer.WriteError(exception);
    }
  }

  private void OnDocumentClosing(IDocument sender, ref bool cancel)
  {
    if (sender != this)
      return;
    // An existing cancel from another handler is kept, and the flag is cleared so a failed save
    // vetoes only one close attempt.
    cancel = cancel || _mergeProcessing;
    _mergeProcessing = false;
  }
  #endregion

  #region Public Methods

  public bool ProcessTab(bool forward)
  {
    // Returns false, leaving Tab unhandled, when the active editor is not a CodeEditor. With an
    // empty selection Tab runs a unit activation action instead of editing: backward (forward
    // false) runs ActivateNextAction and forward runs ActivatePreviousAction; with a selection,
    // backward unindents and forward indents.
    CodeEditor editor = FileCompareActiveUnit.Editor as CodeEditor;
    if (editor == null)
      return false;

    if (!forward)
    {
      if (FileCompareActiveUnit.Editor.Selection.IsEmpty)
        return GetFileCompareControl().ActionService.GetAction<ActivateNextAction>().Execute();
      else
        return DecreaseIdent(editor);
    }

    if (FileCompareActiveUnit.Editor.Selection.IsEmpty)
      return GetFileCompareControl().ActionService.GetAction<ActivatePreviousAction>().Execute();
    else
      return IncreaseIdent(editor);   
  }

  /// <summary>
  /// Closes document silently without a question.
  /// </summary>
  public bool CloseSilently()
  {
    // Closes without a save prompt. Only when that succeeds and it was the last open document is
    // IpcStudioModule looked up, and LoadModule is reached only after IsModuleLoaded reports it
    // loaded.
    bool res = ServiceManager.Documents.CloseDocument(this, SaveOptions.NoPrompt);
    if (res && ServiceManager.Documents.Count == 0)
    {
      IModuleManager moduleManager = ServiceManager.GetService<IModuleManager>();
      if (moduleManager != null)
      {
        IpcStudioModule agent = null;
        Guid id = typeof (IpcStudioModule).GUID;
        if (moduleManager.IsModuleLoaded(id))
        {
          agent = moduleManager.LoadModule(id) as IpcStudioModule;
          if (agent != null)
            agent.ly();
        }
      }
    }
    return res;
  }

  #region ident methods

  /// <summary>
  /// Works only when the selection stays on one line (Height 0); a selection spanning lines returns
  /// false and nothing is inserted.
  /// </summary>
  private bool IncreaseIdent(CodeEditor editor)
  {
    // The text control is reached through DragDropTarget; any other control type leaves the Tab
    // unhandled.
    CustomSyntaxEdit textControl = editor.DragDropTarget as CustomSyntaxEdit;
    if (textControl == null)
      return false;

    // If nothing is selected, just insert spaces or Tab character
    if (editor.Selection.Height == 0)
    {
      Rectangle selection = editor.Selection;
      Point position = textControl.Position;
      //calculate caret shift on insert tab
      int lineLengthCusor = editor.GetLineLength(selection.Y);
      // The selection is dropped and the caret moved to its left edge so the indent is inserted
      // there rather than at the caret.
      editor.ResetSelection();
      textControl.Position = selection.Location;
      IncreaseIdentHelper(textControl);

      //restore selection and caret position
      int shift = editor.GetLineLength(selection.Y) - lineLengthCusor;
      // The indent's width is the line's growth: if the line was 10 characters and four spaces
      // were inserted it becomes 14, so shift is 4 and a selection starting at column 4 is
      // restored at column 8, with the caret moved by the same 4.
      Rectangle selectionRestored = new Rectangle(selection.X + shift, selection.Y, selection.Width, selection.Height);
      textControl.Position = new Point(position.X + shift, position.Y);
      editor.Selection = selectionRestored;
      return true;
    }
    else
      return false;
  }

  /// <summary>
  /// In space mode the caret column is converted with TabPosToPos and padded up to the next tab
  /// stop: if GetTabStop returns 8 for position 5, three spaces are inserted, and a result of zero
  /// or less inserts nothing. Otherwise a single tab character is inserted.
  /// </summary>
  private void IncreaseIdentHelper(CustomSyntaxEdit textControl)
  {
    if (textControl.Lines.UseSpaces)
    {
      var lines = textControl.Lines;
      var position = textControl.Position;
      position.X = lines.TabPosToPos(lines[position.Y], position.X);
      int spaceQuantity = lines.GetTabStop(position.X) - position.X;
      if (spaceQuantity > 0)
      {
        textControl.Selection.InsertString(new string(' ', spaceQuantity));
        return;
      }
    }
    else
    {
      textControl.Selection.InsertString('\t'.ToString());
      return;
    }
  }

  private bool DecreaseIdent(CodeEditor editor)
  {
    CustomSyntaxEdit textControl = editor.DragDropTarget as CustomSyntaxEdit;
    if (textControl == null)
      return false;

    // Unindents the current selection and reports Tab handled whenever the control is a
    // CustomSyntaxEdit.
    textControl.Selection.UnIndent();
    return true;
  }

  #endregion
  #endregion Public Methods
}
