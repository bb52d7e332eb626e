using EnvDTE80;
using Devart.CodeCompare;
using Devart.Common;
using Devart.Common.IoC;
using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.VisualStudio;

namespace Devart.CodeCompare.Vs
{
  /// <summary> Action that sets Extension to JavaScript for all self-created FileCompares </summary>
  public class VsChooseJavaScriptExtensionAction : VsChooseSpecificExtensionBaseAction
  {
    /// <summary> Instantiates new instance of </summary>
    /// <param name="compareControl"> </param>
    public VsChooseJavaScriptExtensionAction(FileCompareControl compareControl)
      : base(compareControl)
    { }
    /// <summary> Returns language </summary>
    public override string Language
    {
      get { return "JavaScript"; }
    }
  }
  /// <summary> Action that sets Extension to SQL for all self-created FileCompares </summary>
  public class VsChooseSQLExtensionAction : VsChooseSpecificExtensionBaseAction
  {
    /// <summary> Instantiates new instance of </summary>
    /// <param name="compareControl"> </param>
    public VsChooseSQLExtensionAction(FileCompareControl compareControl)
      : base(compareControl)
    { }
    /// <summary> Returns language </summary>
    public override string Language
    {
      get { return "SQL"; }
    }
  }
  /// <summary> Action that sets Extension to Python for all self-created FileCompares </summary>
  public class VsChoosePythonExtensionAction : VsChooseSpecificExtensionBaseAction
  {
    /// <summary> Instantiates new instance of </summary>
    /// <param name="compareControl"> </param>
    public VsChoosePythonExtensionAction(FileCompareControl compareControl)
      : base(compareControl)
    { }
    /// <summary> Returns language </summary>
    public override string Language
    {
      get { return "Python"; }
    }
  }
  /// <summary> Action that sets Extension to PHP for all self-created FileCompares </summary>
  public class VsChoosePHPExtensionAction : VsChooseSpecificExtensionBaseAction
  {
    /// <summary> Instantiates new instance of </summary>
    /// <param name="compareControl"> </param>
    public VsChoosePHPExtensionAction(FileCompareControl compareControl)
      : base(compareControl)
    { }
    /// <summary> Returns language </summary>
    public override string Language
    {
      get { return "PHP"; }
    }
  }
  /// <summary> Action that sets Extension to Pascal for all self-created FileCompares </summary>
  public class VsChoosePascalExtensionAction : VsChooseSpecificExtensionBaseAction
  {
    /// <summary> Instantiates new instance of </summary>
    /// <param name="compareControl"> </param>
    public VsChoosePascalExtensionAction(FileCompareControl compareControl)
      : base(compareControl)
    { }
    /// <summary> Returns language </summary>
    public override string Language
    {
      get { return "Pascal"; }
    }
  }
  /// <summary> Action that sets Extension to TypeScript for all self-created FileCompares </summary>
  public class VsChooseTypeScriptExtensionAction : VsChooseSpecificExtensionBaseAction
  {
    /// <summary> Instantiates new instance of </summary>
    /// <param name="compareControl"> </param>
    public VsChooseTypeScriptExtensionAction(FileCompareControl compareControl)
      : base(compareControl)
    { }
    /// <summary> Returns language </summary>
    public override string Language
    {
      get { return "TypeScript"; }
    }
  }
  /// <summary> Action that sets Extension to XML for all self-created FileCompares </summary>
  public class VsChooseXMLExtensionAction : VsChooseSpecificExtensionBaseAction
  {
    /// <summary> Instantiates new instance of </summary>
    /// <param name="compareControl"> </param>
    public VsChooseXMLExtensionAction(FileCompareControl compareControl)
      : base(compareControl)
    { }
    /// <summary> Returns language </summary>
    public override string Language
    {
      get { return "XML"; }
    }
  }
  /// <summary> Action that sets Extension to VB for all self-created FileCompares </summary>
  public class VsChooseVBExtensionAction : VsChooseSpecificExtensionBaseAction
  {
    /// <summary> Instantiates new instance of </summary>
    /// <param name="compareControl"> </param>
    public VsChooseVBExtensionAction(FileCompareControl compareControl)
      : base(compareControl)
    { }

    /// <summary> Returns language </summary>
    public override string Language
    {
      get { return "Visual Basic"; }
    }
  }
  /// <summary> Action that sets Extension to Text for all self-created FileCompares </summary>
  public class VsChooseTextExtensionAction : VsChooseSpecificExtensionBaseAction
  {
    /// <summary> Instantiates new instance of </summary>
    /// <param name="compareControl"> </param>
    public VsChooseTextExtensionAction(FileCompareControl compareControl)
      : base(compareControl)
    { }
    /// <summary> Returns language </summary>
    public override string Language
    {
      get { return "Text"; }
    }
  }
  /// <summary> Action that sets Extension to HTML for all self-created FileCompares </summary>
  public class VsChooseHTMLExtensionAction : VsChooseSpecificExtensionBaseAction
  {
    /// <summary> Instantiates new instance of </summary>
    /// <param name="compareControl"> </param>
    public VsChooseHTMLExtensionAction(FileCompareControl compareControl)
      : base(compareControl)
    { }
    /// <summary> Returns language </summary>
    public override string Language
    {
      get { return "HTML"; }
    }
  }
  /// <summary> Action that sets Extension to Assembler for all self-created FileCompares </summary>
  public class VsChooseAssemblerExtensionAction : VsChooseSpecificExtensionBaseAction
  {
    /// <summary> Instantiates new instance of </summary>
    /// <param name="compareControl"> </param>
    public VsChooseAssemblerExtensionAction(FileCompareControl compareControl)
      : base(compareControl)
    { }

    /// <summary> Returns language </summary>
    public override string Language
    {
      get { return "Assembler"; }
    }
  }
  /// <summary> Action that sets Extension to C++ for all self-created FileCompares </summary>
  public class VsChooseCppExtensionAction : VsChooseSpecificExtensionBaseAction
  {
    /// <summary> Instantiates new instance of </summary>
    /// <param name="compareControl"> </param>
    public VsChooseCppExtensionAction(FileCompareControl compareControl)
      : base(compareControl)
    { }

    /// <summary> Returns language </summary>
    public override string Language
    {
      get { return "C++"; }
    }
  }
  /// <summary> Abstract action that sets Extension for all self-created FileCompares </summary>
  public class VsChooseSpecificExtensionBaseAction : VsChooseExtensionAction, IVisibleAction, ILatchedAction
  {
    /// <summary> Instantiates new instance of </summary>
    /// <param name="compareControl"> </param>
    public VsChooseSpecificExtensionBaseAction(FileCompareControl compareControl)
      : base(compareControl)
    { }

    /// <summary> Returns true if language is set </summary>
    public bool Latched
    {
      // Latched is true only when every visible editor already uses this language.
      get { return CurrentLanguage == Language; }
    }

    /// <summary> Returns true if language is supported </summary>
    public bool Visible
    {
      // The menu item is hidden when this language is missing from the supported list.
      get { return Array.IndexOf<string>(VsLanguageServiceUtils.SupportedUserLanguageNames, Language) >= 0; }
    }
  }

  /// <summary> Action that sets Extension to C# for all self-created FileCompares </summary>
  public class VsChooseCSExtensionAction : VsChooseSpecificExtensionBaseAction
  {
    /// <summary> Instantiates new instance of </summary>
    /// <param name="compareControl"> </param>
    public VsChooseCSExtensionAction(FileCompareControl compareControl)
      : base(compareControl)
    { }

    /// <summary> Returns language </summary>
    public override string Language
    {
      get { return "C#"; }
    }
  }

  /// <summary> Action that check updates </summary>
  public class VsCheckForUpdatesAction : IAction
  {
    /// <summary> Return always true </summary>
    public bool Enabled
    {
      get { return true; }
    }

    /// <summary> return action description </summary>
    public string Description
    {
      get { return "Check For Updates Action"; }
    }

    /// <summary> Executes action for Code Compare with force update </summary>
    public bool Execute(params object[] args)
    {
      // The argument true forces the update check, unlike the checks made when comparisons are
      // created.
      VsUpdater.CheckUpdate(true);
      return true;
    }
  }

  /// <summary> Action that show dialog with information about product </summary>
  public class VsAboutAction : IAction
  {
    /// <summary> Return always true </summary>
    public bool Enabled
    {
      get { return true; }
    }

    /// <summary> return action description </summary>
    public string Description
    {
      get { return "About Action"; }
    }

    /// <summary> Shows dialog with information about product </summary>
    public bool Execute(params object[] args)
    {
      new AboutForm().ShowDialog();
      return true;
    }
  }

  /// <summary> Action that Browse files </summary>
  public class VsBrowseAction : BrowseAction
  {
    /// <summary>Instantiates new instance of BrowseAction</summary>
    /// <param name="serviceProvider">ServiceProvider</param>
    /// <param name="compareControl"> </param>
    public VsBrowseAction(IocServiceProvider serviceProvider, FileCompareControl compareControl)
      : base(serviceProvider, compareControl)
    { }

    /// <summary>Applies Extension to current document after opening file</summary>
    /// <param name="baseUnit"> </param>
    protected override bool OnAfterApplyAllFiles(FileCompareUnit baseUnit)
    {
      if (!(baseUnit.Editor is VsEditorStub))
      {
        string ext;
        Guid langServiceGuid;

        ObtainExtensionAndLanhuageServiceGuid(baseUnit.ComparedFile, out ext, out langServiceGuid);

        foreach (CompareUnit unit in CompareControl.UnitsContainer)
        {
          if (unit != baseUnit)
          {
            FileCompareUnit fileCompareUnit = unit as FileCompareUnit;

            string actualExt = string.IsNullOrEmpty(fileCompareUnit.ComparedFile.LanguageExt) ? Path.GetExtension(fileCompareUnit.ComparedFile.File) : fileCompareUnit.ComparedFile.LanguageExt;
            string file = fileCompareUnit.ComparedFile.File;

            // Another unit is retyped only when it is unmodified, has an extension, uses a
            // different language service, is a new opened file and is not a temp file.
            if (!unit.Editor.Modified && !string.IsNullOrEmpty(actualExt) && langServiceGuid != VsLanguageServiceUtils.GetLanguageServiceGuidByExtension(actualExt, file)
              && VsDocumentUtils.IsOpenedFileNew(fileCompareUnit.ComparedFile.File) && !fileCompareUnit.ComparedFile.IsTempFile)
              fileCompareUnit.SetExtension(ext, true);
          }
        }
      }
      return true;
    }

    /// <summary> Validates filePath for existing opened file </summary>
    protected override bool OnValidateFileChoosed(string filePath)
    {
      if (!base.OnValidateFileChoosed(filePath))
        return false;

      // The same file cannot be chosen twice in one comparison.
      if (CompareControl.IsFileAlreadyOpened(filePath))
      {
        ServiceProvider.Resolve<IMessageService>().ShowMessage("You have this file already opened.", MessageBoxIcon.Warning);
        return false;
      }
      else
        return VsDocumentUtils.ValidateFilesBeforeCompare(filePath) && !CompareControl.IsDisposed;
    }

    private void ObtainExtensionAndLanhuageServiceGuid(ComparedFile comparedFile, out string extension, out Guid languageServiceGuid)
    {
      extension = string.IsNullOrEmpty(comparedFile.LanguageExt) ? Path.GetExtension(comparedFile.File) : comparedFile.LanguageExt;
      bool isFileExtensionSupported;
      languageServiceGuid = VsLanguageServiceUtils.GetLanguageServiceGuidByExtension(extension, comparedFile.File, out isFileExtensionSupported);
      if (!isFileExtensionSupported)
      {
        // An unsupported extension that resolves to the XML service becomes ".xml", but only when
        // the XML and Text services differ.
        if (VsLanguageServiceUtils.XmlLanguageServiceGuid != VsLanguageServiceUtils.TextLanguageServiceGuid &&
            languageServiceGuid == VsLanguageServiceUtils.XmlLanguageServiceGuid)
          extension = ".xml";
      }
    }

  }

  /// <summary> Action that change language extension for FileCompares </summary>
  public class VsChooseExtensionAction : IAction
  {
    private readonly FileCompareControl compareControl;

    /// <summary> Instantiates new instance of </summary>
    /// <param name="compareControl"> </param>
    public VsChooseExtensionAction(FileCompareControl compareControl)
    {
      this.compareControl = compareControl;
    }

    /// <summary> Returns list of languages </summary>
    public string[] LanguageList //loc-no// - false
    {
      get
      {
        return VsLanguageServiceUtils.SupportedUserLanguageNames;
      }
    }

    /// <summary> Gets or sets language </summary>
    public virtual string Language { set; get; }

    /// <summary> Returns name of languaege for opened FileCompares </summary>
    public string CurrentLanguage
    {
      get
      {
        string current = null;
        foreach (CompareUnit unit in compareControl.UnitsContainer.VisibleUnits)
        {
          if (unit.Editor is VsEditorAdapter)
          {
            string unitLanguage = VsLanguageServiceUtils.GetLanguageServiceName(VsLanguageServiceUtils.GetLanguageServiceGuidByEditor(unit.Editor as VsEditorAdapter));
            // The result is empty when the visible editors disagree, when one has no language
            // name, or when any editor is not a VS editor. It is null when no unit is visible.
            if ((current != null && current != unitLanguage) || string.IsNullOrEmpty(unitLanguage))
              return string.Empty;

            current = unitLanguage;
          }
          else
            return string.Empty;
        }
        return current;
      }
    }

    /// <summary>
    /// Executes action for specified language
    /// </summary>
    public bool Execute(string languageName)
    {
      string newExt = VsLanguageServiceUtils.GetLanguageServiceExtension(languageName);

      foreach (CompareUnit unit in compareControl.UnitsContainer)
      {
        VsEditorAdapter editorAdapter = unit.Editor as VsEditorAdapter;
        // The loop stops at the first unit whose SetExtension fails, so later units keep their
        // language. Execute still returns true.
        if (editorAdapter != null && VsLanguageServiceUtils.GetLanguageServiceName(VsLanguageServiceUtils.GetLanguageServiceGuidByEditor(editorAdapter)) != languageName
            && !((FileCompareUnit)unit).SetExtension(newExt, true))
          break;
      }
      return true;
    }

    /// <summary> Returns true if Action may be executed now </summary>
    public bool Enabled
    {
      get
      {
        foreach (CompareUnit unit in compareControl.UnitsContainer.VisibleUnits)
        {
          if (unit.Editor is VsEditorAdapter)
            return true;
        }
        return false;

      }
    }

    /// <summary> Action description </summary>
    public string Description
    {
      get { return "Choose Extension Action"; }
    }

    /// <summary> Executes action </summary>
    bool IAction.Execute(params object[] args)
    {
      if (!string.IsNullOrEmpty(Language))
        return Execute(Language);
      // A Language fixed by a subclass takes priority. Otherwise args[0] must be present and
      // supplies the language name.
      return Execute(args[0].ToString());
    }
  }

  /// <summary> Action that creates new empty Code Compare </summary>
  public class VsCreateFileCompareAction : CreateFileCompareAction
  {
    /// <summary>
    /// The counter is static, so numbering of default names is shared by all instances. It is
    /// passed by ref so the helper can advance it.
    /// </summary>
    private static int diffCounter = 1;

    /// <summary> generate moniker </summary>
    protected override string GenerateMoniker()
    {
      VsUpdater.CheckUpdate();
      string moniker = VsCreateActionUtils.GetDefaultDiffName("Code Compare", ref diffCounter, ".cdiff"); //loc - false
      // A leftover file with the generated name is deleted so that File.Create starts empty. Close
      // releases the handle before the document opens the file.
      if (File.Exists(moniker))  //otherwise we can get an error below
        File.Delete(moniker);

      File.Create(moniker).Close();

      return moniker;
    }

    /// <summary> Check method </summary>
    protected override bool CheckBeforeExecuting(ComparedArgs args)
    {
      // Borrowed frames are released before the files are validated.
      BorrowedFramesService.PopAll();
      return VsDocumentUtils.ValidateFilesBeforeCompare(args.ToArray());
    }

    /// <summary> Opens </summary>
    protected override void InstantiateDiffDoc(string docMoniker, ComparedArgs args)
    {
      VsCreateActionUtils.InstantiateDiffDoc(docMoniker);
    }

    /// <summary> checks if comparison is opened </summary>
    protected override bool TryToActivateOpenedComparison(ComparedArgs args)
    {
      // When a comparison of the same files is already open, it is activated instead of opening a
      // new one.
      VsFileCompareWindowPane reopened = VsDocumentUtils.FindFileCompareWindowPane(
                                          new List<ComparedFile>(args.ToArray()).ConvertAll<string>(comparedFile => comparedFile.File).ToArray());
      if (reopened != null)
      {
        reopened.Activate();
        return true;
      }
      return false;
    }
  }

  /// <summary> Action that creates new Folder Compare </summary>
  public class VsCreateFolderCompareAction : IAction
  {
    private static int diffCounter = 1;

    /// <summary>Returns true if Action may be executed now </summary>
    public virtual bool Enabled
    {
      get { return true; }
    }

    /// <summary> Description of action </summary>
    public string Description
    {
      get { return "Create FolderCompare"; }
    }

    /// <summary> Creates new Folder Compare </summary>
    public bool Execute(params object[] args)
    {
      // When no license checker is registered, the license check is skipped.
      ILicenseChecker licenseChecker = GlobalServices.ServiceProvider.Resolve<ILicenseChecker>();
      if (licenseChecker != null)
        if (!licenseChecker.CheckLicenseUpdate())
          return false;

      VsUpdater.CheckUpdate();
      Devart.FolderCompare.ComparedArgs comparedArgs;
      if (args.Length == 1 && args[0] is Devart.FolderCompare.ComparedArgs)
        comparedArgs = args[0] as Devart.FolderCompare.ComparedArgs;
      else
        comparedArgs = Devart.FolderCompare.ComparedArgs.Empty;

      string moniker = VsCreateActionUtils.GetDefaultDiffName("Folder Compare", ref diffCounter, ".fdiff"); //loc - false
      // A leftover file with the generated name is deleted so that File.Create starts empty, and
      // Close releases the handle before the document opens it.
      if (File.Exists(moniker))   //otherwise we can get an error below
        File.Delete(moniker);

      File.Create(moniker).Close();

      // The arguments are stored under the moniker before the document opens, so the folder
      // comparison can look them up by its moniker.
      Devart.FolderCompare.ComparedArgsMap.Instance.Add(moniker, comparedArgs);
      VsCreateActionUtils.InstantiateDiffDoc(moniker);

      return true;
    }
  }

  /// <summary> Action that creates new Code compare from selected file in Solution Explorer </summary>
  public class VsCreateFromThisDocumentAction : VsCreateFileCompareAction, IDynamicTextAction
  {
    private readonly VsSelectionObserver _framesObserver;

    private DTE2 _dte;
    private bool _isUpdateNeed;

    private bool _enabled;
    private string _text;
    /// <summary> Instantiates Action </summary>
    public VsCreateFromThisDocumentAction()
    {
      _isUpdateNeed = true;
      _framesObserver = GlobalServices.ServiceProvider.Resolve<VsSelectionObserver>();
      _framesObserver.SolutionExplorerSelectionChanged += new EventHandler(VsSelectionObserver_SolutionExplorerSelectionChanged);
    }

    /// <summary> Returns action text </summary>
    public string Text
    {
      get
      {
        CheckState();
        return _text;
      }
    }

    /// <summary> Returns true if Action may be executed now </summary>
    public override bool Enabled
    {
      get
      {
        CheckState();
        return _enabled;
      }
    }

    /// <summary>
    /// The DTE is resolved once and cached. It stays null if VsUtils.DTE is not a DTE2, and callers
    /// check for that.
    /// </summary>
    private DTE2 DTE
    {
      get
      {
        if (_dte == null)
          _dte = VsUtils.DTE as DTE2;
        return _dte;
      }
    }

    /// <summary> Create new default arguments </summary>
    protected override ComparedArgs CreateDefaultArgs()
    {
      var files = GetAcceptableFiles();
      if (files != null && files.Count > 0)
      {
        ComparedFile leftFile = new ComparedFile();
        ComparedFile rightFile = new ComparedFile();
        ComparedFile baseFile = null;

        leftFile.File = files[0];
        leftFile.Title = String.Empty;
        // With a single file the right side has no file, but it gets the left file's extension so
        // both sides use the same language.
        if (files.Count == 1)
          rightFile.LanguageExt = Path.GetExtension(leftFile.File);
        if (files.Count > 1)
        {
          rightFile.File = files[1];
          rightFile.Title = String.Empty;
        }
        if (files.Count > 2)
        {
          baseFile = new ComparedFile();
          baseFile.File = files[2];
          baseFile.Title = String.Empty;
        }

        // Two files use the NowVsSaved layout. With a third file, that file becomes the base of a
        // TwoFileMerge.
        if (baseFile == null)
          return new ComparedArgs(null, String.Empty, ComparisonLayout.NowVsSaved, leftFile, rightFile);
        else
          return new ComparedArgs(null, String.Empty, ComparisonLayout.TwoFileMerge, leftFile, rightFile, baseFile);

      }

      return base.CreateDefaultArgs();
    }

    private string GetProjectItemFilePath(EnvDTE.ProjectItem prjItem)
    {
      if (prjItem == null)
        return string.Empty;

      try
      {
        // FileNames is a 1-based COM collection. When it throws, the property lookups below are
        // tried in order.
        return prjItem.FileNames[1];
      }
      catch { }

      try
      {
        EnvDTE.Property prop = prjItem.Properties.Item("FullPath"); //loc-no// - false
        if (prop != null && prop.Value != null)
          return prop.Value.ToString();
      }
      catch { }

      try
      {
        EnvDTE.Property prop = prjItem.Properties.Item("FilePath"); //loc-no// - false
        if (prop != null && prop.Value != null)
        {
          string path = prop.Value.ToString();
          if (File.Exists(path))
            return path;

          // When FilePath is not an existing file it is taken as a folder, and the item Name is
          // appended to it.
          prop = prjItem.Properties.Item("Name"); //loc-no// - false
          if (prop != null && prop.Value != null)
          {
            path = Path.Combine(path, prop.Value.ToString());
            return path;
          }
        }
      }
      catch { }

      return string.Empty;
    }

    private string GetCppItemFilePath(EnvDTE.UIHierarchyItem hierarchyItem)
    {
      BindingFlags bindFlags = BindingFlags.Instance | BindingFlags.NonPublic;
      FieldInfo implField = hierarchyItem.GetType().GetField("_impl", bindFlags);
      if (implField == null)
        return null;

      object impl = implField.GetValue(hierarchyItem);
      if (impl == null)
        return null;

      MethodInfo verifyMethod = impl.GetType().GetMethod("VerifyAndGetNode", bindFlags);
      if (verifyMethod == null)
        return null;

      object node = verifyMethod.Invoke(impl, null);
      if (node == null)
        return null;

      PropertyInfo itemProp = node.GetType().GetProperty("Item");
      if (itemProp == null)
        return null;

      object item = itemProp.GetValue(node, null);
      if (item == null)
        return null;

      PropertyInfo sourceItemProp = item.GetType().GetProperty("SourceItem"); //loc-no// - false
      if (sourceItemProp == null)
        return null;

      object sourceItem = sourceItemProp.GetValue(item, null);
      if (sourceItem == null)
        return null;

      PropertyInfo canonicalNameProp = sourceItem.GetType().GetProperty("CanonicalName"); //loc-no// - false
      if (canonicalNameProp == null)
        return null;

      object value = canonicalNameProp.GetValue(sourceItem, null);
      if (value == null)
        return null;

      string filePath = value.ToString();
      if (File.Exists(filePath))
        return filePath;

      return null;
    }

    private List<string> GetAcceptableFiles()
    {
      try
      {
        if (DTE != null && DTE.ToolWindows != null && DTE.ToolWindows.SolutionExplorer != null)
        {
          Array allSelected = (Array)DTE.ToolWindows.SolutionExplorer.SelectedItems;

          List<string> paths = new List<string>();

          foreach (object selectedItemObj in allSelected)
          {
            EnvDTE.UIHierarchyItem hierarchyItem = selectedItemObj as EnvDTE.UIHierarchyItem;
            string filePath = null;

            // The loop climbs from the selected node through its parents until a file path is
            // found. A selection nested under a file item therefore resolves to that file.
            while (hierarchyItem != null)
            {
              EnvDTE.ProjectItem prjItem = hierarchyItem.Object as EnvDTE.ProjectItem;
              if (prjItem != null)
              {
                // Only these two project item kinds yield a path. Any other ProjectItem, such as a
                // folder, is climbed past.
                if (string.Equals(prjItem.Kind, "{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}", StringComparison.InvariantCultureIgnoreCase) || //loc-no// - false
                    string.Equals(prjItem.Kind, "{66A26722-8FB5-11D2-AA7E-00C04F688DDE}", StringComparison.InvariantCultureIgnoreCase))    //loc-no// - false
                {
                  filePath = GetProjectItemFilePath(prjItem);
                  break;
                }
              }
              else
              {
                // Nodes without a ProjectItem are read through non-public members by reflection.
                // Any missing member gives null and the climb continues.
                filePath = GetCppItemFilePath(hierarchyItem);
                if (filePath != null)
                  break;
              }

              hierarchyItem = hierarchyItem.Collection.Parent as EnvDTE.UIHierarchyItem;
            }

            if (!string.IsNullOrEmpty(filePath))
            {
              // Duplicate paths are dropped, so a file reached from two selected nodes counts once
              // toward the file total.
              if (paths.IndexOf(filePath) < 0)
                paths.Add(filePath);
            }
          }

          return paths;
        }
      }
      catch { }

      // Any failure while reading DTE gives null, which CheckState treats as zero files.
      return null;
    }

    /// <summary>
    /// Solution Explorer is queried lazily. The selection event only raises the flag, and the next
    /// read of Text or Enabled recomputes both values with one query.
    /// </summary>
    private void CheckState()
    {
      if (_isUpdateNeed)
      {
        _isUpdateNeed = false;
        int foundCount = 0;

        var foundPaths = GetAcceptableFiles();
        if (foundPaths != null)
          foundCount = foundPaths.Count;

        switch (foundCount)
        {
          case 0:
            _text = "New Code Comparison";
            break;
          case 1:
            _text = "Compare Selected File";
            break;
          default:
            _text = "Compare Selected Files";
            break;
        }

        // Up to three files map onto a layout: none opens a new comparison, one compares now
        // against saved, two compare side by side, and three form a merge. With four or more
        // selected the action is disabled.
        _enabled = foundCount < 4;
      }
    }

    private void VsSelectionObserver_SolutionExplorerSelectionChanged(object sender, EventArgs e)
    {
      _isUpdateNeed = true;
    }
  }

  /// <summary> Action that open help for Code Compare </summary>
  public class VsHelpAction : IAction
  {
    /// <summary> Returns true if Action may be executed now </summary>
    public virtual bool Enabled
    {
      get { return true; }
    }

    /// <summary> Action description </summary>
    public virtual string Description
    {
      get { return "Help Action"; }
    }

    /// <summary> context help for Code Compare </summary>
    public bool Execute(params object[] args)
    {
      // This test switch throws on purpose to exercise the error-report path.
      if (TestUtils.TestErrorReports)
        throw new InvalidOperationException("Test Error Report"); //loc - false
      
      bool result = false;

      try
      {
        // A failure to open help is traced and reported as false instead of being thrown.
        Devart.Shell.Utils.OnlineDocumentationHelper.ShowHelp(null);
        result = true;
      }
      catch (Exception ex)
      {
        Tracer.WriteError(ex);
      }

      return result;
    }
  }

  /// <summary> Action that creates Code Compare from existing </summary>
  public class VsCreateFromExistingAction : VsCreateFileCompareAction
  {
    /// <summary> Return true if action may be executed </summary>
    public override bool Enabled
    {
      get
      {
        try
        {
          IVsWindowFrame frame = GlobalServices.ServiceProvider.Resolve<VsSelectionObserver>().ActiveFrame;
          if (frame != null)
          {
            // A file comparison window cannot be cloned. A child frame of a comparison can be, if
            // cloning is supported, and a folder comparison cannot. Any other active frame is
            // allowed.
            if (VsDocumentUtils.IsFileCompareWindowPane(frame))
              return false;

            if (VsDocumentUtils.IsFileCompareChildFrame(frame))
              return VsDocumentUtils.IsCloneOperationSupported(frame);

            if (VsDocumentUtils.IsFolderCompareWindowPane(frame))
              return false;

            return true;
          }
        }
        catch (Exception ex)
        {
          Tracer.WriteError(ex);
        }

        // With no active frame, or after an error, the action is disabled.
        return false;
      }
    }

    /// <summary> Create default ComparedArgs </summary>
    protected override ComparedArgs CreateDefaultArgs()
    {
      if (VsDocumentUtils.ActiveDocument != null)
      {
        ComparedFile leftFile = new ComparedFile();
        ComparedFile rightFile = new ComparedFile();
        leftFile.File = VsDocumentUtils.ActiveDocument.FullName;
        // A new unsaved document has no path on disk, so its caption is used as the title.
        if (VsDocumentUtils.IsOpenedFileNew(leftFile.File))
          leftFile.Title = VsDocumentUtils.GetDocumentCaption(leftFile.File);
        // The right side takes the active document's extension so both sides share a language.
        rightFile.LanguageExt = Path.GetExtension(leftFile.File);
        return new ComparedArgs(null, String.Empty, ComparisonLayout.NowVsSaved, leftFile, rightFile);
      }
      return base.CreateDefaultArgs();
    }
  }

  /// <summary> Action that shows Options dialog for Code Compare </summary>
  public class VsOptionsAction : IAction
  {
    private readonly Package package;

    /// <summary> Instantiates new instance of class </summary>
    /// <param name="package"> </param>
    public VsOptionsAction(Package package)
    {
      this.package = package;
    }

    /// <summary> Return true if Action may be executed now </summary>
    public bool Enabled
    {
      get { return true; }
    }

    /// <summary> Action description </summary>
    public string Description
    {
      get { return "Options action"; }
    }

    /// <summary> Executes action </summary>
    public bool Execute(params object[] args)
    {
      package.ShowOptionPage(typeof(OptionsPageGeneral));
      return true;
    }
  }

  /// <summary> Action that show "Register product" dialog </summary>
  public class VSRegisterProductAction : IAction
  {
    #region IAction Members

    /// <summary> Return always true </summary>
    public bool Enabled
    {
      get { return true; }
    }

    /// <summary> return action description </summary>
    public string Description
    {
      get { return "Register Product Action"; }
    }

    /// <summary> Shows "Register product" dialog </summary>
    public bool Execute(params object[] args)
    {
      LicenseForm.Show(GlobalServices.ProductInfo);
      return true;
    }

    #endregion
  }
}
