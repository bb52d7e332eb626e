/*
 * Wraps operations of a FolderCompareControl as IAction commands, each keeping the control passed
 * to its constructor and forwarding Execute to it. The activate actions move focus, or
 * one-directory read-only mode, to the first (source) or second (target) side. The browse action
 * validates a folder path and loads it into one side. The collapse action folds the result tree.
 * CodeCompareFileComparer builds one shared command-line comparer on first use, takes the
 * executable's folder from the registry, and records any setup problem in a static message instead
 * of throwing.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Devart.Common;
using Devart.Common.IoC;
using Devart.FolderCompare;
using Devart.Shell.Compare;
using Devart.FolderCompare.Resources;

namespace Devart.FolderCompare
{
  public class ActivateFirstAction : IAction
  {
    private readonly FolderCompareControl _compareControl;

    public ActivateFirstAction(FolderCompareControl compareControl)
    {
      _compareControl = compareControl;
    }

    #region IAction Members

    public bool Enabled { get { return true; } }

    public string Description { get { return FolderCompare_Frame_Strings.ActivateFirstDescription; } }

    ///<summary>
    ///  Executes a menu command.
    ///</summary>
    ///<returns>
    ///  Returns <b>true</b> if the action was executed; otherwise, <b>false</b>.
    ///</returns>
    public bool Execute(params object[] args)
    {
      // The true argument selects the first (source) side; ActivateSecondAction passes false for
      // the other side.
      _compareControl.ActivateOneDirectoryReadOnlyMode(true);
      return true;
    }
    #endregion
  }

  public class ActivateFirstPathAction : IAction
  {
      private readonly FolderCompareControl _compareControl;

      public ActivateFirstPathAction(FolderCompareControl compareControl)
      {
          _compareControl = compareControl;
      }

      #region IAction Members

      public bool Enabled { get { return true; } }

      public string Description { get { return FolderCompare_Frame_Strings.ActivateFirstPathDescription; } }

      ///<summary>
      ///  Executes a menu command.
      ///</summary>
      ///<returns>
      ///  Returns <b>true</b> if the action was executed; otherwise, <b>false</b>.
      ///</returns>
      public bool Execute(params object[] args)
      {
          // The first argument picks the source side; ActivateSecondPathAction passes false here
          // instead.
          _compareControl.FocusToPath(true, true);
          return true;
      }

      #endregion
  }

  public class ActivateSecondAction : IAction
  {
    private readonly FolderCompareControl _compareControl;

    public ActivateSecondAction(FolderCompareControl compareControl)
    {
      _compareControl = compareControl;
    }

    #region IAction Members
    
    public bool Enabled { get { return true; } }

    public string Description { get { return FolderCompare_Frame_Strings.ActivateSecondDescription; } }

    ///<summary>
    ///  Executes a menu command.
    ///</summary>
    ///<returns>
    ///  Returns <b>true</b> if the action was executed; otherwise, <b>false</b>.
    ///</returns>
    public bool Execute(params object[] args)
    {
      _compareControl.ActivateOneDirectoryReadOnlyMode(false);
      return true;
    }
    #endregion
  }

  public class ActivateSecondPathAction : IAction
  {
      private readonly FolderCompareControl _compareControl;

      public ActivateSecondPathAction(FolderCompareControl compareControl)
      {
          _compareControl = compareControl;
      }

      #region IAction Members

      public bool Enabled { get { return true; } }

      public string Description { get { return FolderCompare_Frame_Strings.ActivateSecondPathDescription; } }

      ///<summary>
      ///  Executes a menu command.
      ///</summary>
      ///<returns>
      ///  Returns <b>true</b> if the action was executed; otherwise, <b>false</b>.
      ///</returns>
      public bool Execute(params object[] args)
      {
          _compareControl.FocusToPath(false, true);
          return true;
      }

      #endregion
  }

  /// <summary>
  /// Execute takes exactly two arguments: a bool that is true for the source side, then the folder
  /// path string.
  /// </summary>
  public class BrowseAction : IAction
  {
    private readonly IocServiceProvider _serviceProvider;
    private readonly FolderCompareControl _compareControl;

    public BrowseAction(IocServiceProvider serviceProvider, FolderCompareControl compareControl)
    {
      _serviceProvider = serviceProvider;
      _compareControl = compareControl;
    }

    ///<summary>
    ///  Validates the source path for existence.
    ///</summary>
    ///<param name="isSource"></param>
    ///<param name="folderPath"></param>
    ///<returns>
    ///  Returns <b>true</b> if the path is valid; otherwise, <b>false</b>.
    ///</returns>
    protected virtual bool OnValidateFolderChoosed(bool isSource, ref string folderPath)
    {
      // A null or empty path skips every check and is accepted unchanged, so SetPath still passes
      // it on to SetFolder.
      if(!string.IsNullOrEmpty(folderPath))
      {
        string validationErrorMessage = string.Empty;
        string canonicalPath = string.Empty;

        try
        {
          // folderPath is rewritten in place here, so every later check and error message sees the
          // canonical form. A path equal to its own root is kept as is; any other path is expanded
          // with Path.GetFullPath.
          PathHelper.SetCanonicalFolderPath(ref folderPath);
          if(PathHelper.PathsAreEqual(folderPath, Path.GetPathRoot(folderPath)))
          {
            canonicalPath = folderPath;
          }
          else
          {
            canonicalPath = Path.GetFullPath(folderPath);
          }
        }
        catch(ArgumentException)
        {
          validationErrorMessage = string.Format(FolderCompare_Frame_Strings.NotValidPathFormat, folderPath);
        }
        catch(NotSupportedException)
        {
          validationErrorMessage = string.Format(FolderCompare_Frame_Strings.NotValidPathFormat, folderPath);
        }

        // Later checks overwrite the message, so only the last failing check is reported. For
        // example, a path that names an existing file and also equals the other side reports
        // InvalidPathFormat.
        if(File.Exists(folderPath))
        {
          validationErrorMessage = string.Format(FolderCompare_Frame_Strings.UnableToSelectFileFormat, folderPath);
        }

        // Choosing the same folder for both sides is rejected: a source path is compared with
        // TargetFolder, and a target path with SourceFolder.
        if((isSource && PathHelper.PathsAreEqual(folderPath, _compareControl.TargetFolder)) ||
          (!isSource && PathHelper.PathsAreEqual(folderPath, _compareControl.SourceFolder)))
        {
          validationErrorMessage = string.Format(FolderCompare_Frame_Strings.InvalidPathFormat, folderPath);
        }

        if(!string.IsNullOrEmpty(validationErrorMessage))
        {
          _serviceProvider.Resolve<IMessageService>().ShowMessage(validationErrorMessage, MessageBoxIcon.Error);
          return false;
        }
        // The full path goes back to the caller through the ref parameter; the input value is not
        // used after this point.
        folderPath = canonicalPath;
      }
      return true;
    }

    ///<summary>
    ///  Executes a menu command.
    ///</summary>
    ///<param name="isSource"></param>
    ///<param name="folderPath"></param>
    ///<returns>
    ///  Returns <b>true</b> if the action was executed; otherwise, <b>false</b>.
    ///</returns>
    private bool BrowseFolder(bool isSource, string folderPath)
    {
      // The return value reflects only this side; the other side's pending edit below is applied,
      // but its result is dropped.
      bool looksSuccessful = SetPath(isSource, folderPath);

      // If the opposite path field is still focused for editing, its typed text is committed too.
      if (_compareControl.IsObjectFieldFocused(!isSource))
      {
          SetPath(!isSource, _compareControl.GetEditPath(!isSource));
      }
      
      // This runs even when SetPath failed, so the chosen side is activated after every browse.
      _compareControl.ActivateOneDirectoryReadOnlyMode(isSource);
      
      return looksSuccessful;
    }

    /// <summary>
    /// Returns false both when validation rejects the path and when SetFolder refuses it. Only the
    /// second case calls QuitEditMode, and the caption changes only on success.
    /// </summary>
    private bool SetPath(bool isSource, string path)
    {
        bool looksSuccessful = false;
        if (OnValidateFolderChoosed(isSource, ref path))
        {
            //set the path to tree

            looksSuccessful = _compareControl.SetFolder(isSource, path);
            if (!looksSuccessful)
            {
                _compareControl.QuitEditMode(isSource);
            }
            else
            {
                _compareControl.SetFolderCaption(isSource, path);
            }
        }

        return looksSuccessful;
    }

#region IAction Members

    public bool Enabled
    {
      get { return true; }
    }

    public string Description
    {
      get { return FolderCompare_Frame_Strings.BrowseDescription; }
    }

    public bool Execute(params object[] args)
    {
      // Any other argument count returns false without touching the control; arguments of the
      // wrong type throw InvalidCastException from the casts.
      return args.Length == 2 && BrowseFolder((bool) args[0], (string) args[1]);
    }

#endregion
  }

  public class CodeCompareFileComparer : CommandLineFileComparer
  {
    /// <summary>
    /// The shared instance is created on the first read of Comparer and then reused on every later
    /// read.
    /// </summary>
    private static CodeCompareFileComparer _comparer;
    /// <summary>
    /// Holds the setup problem found while Comparer builds the instance, or null when none was
    /// found.
    /// </summary>
    private static string initializationError;

    protected CodeCompareFileComparer(string binaryPath, string argsFormat) : base(binaryPath, argsFormat)
    {
    }

    private static void SetInitializationError(string errorMessage)
    {
        initializationError = errorMessage;
    }

    public static CodeCompareFileComparer Comparer
    {
        get
        {
            if (_comparer == null)
            {
                string cmdFileName = FolderCompareResources.CodeComparerClientExe;
                string cmdFilePath = string.Empty;

                string codeComparerFolder = RegistryHelper.GetHKLM64StringValue(FolderCompareResources.CodeCompareKeyName, FolderCompareResources.CodeCompareRegInstFolderEntryName);
                // A missing registry value records the not-installed message but does not stop
                // construction.
                if (string.IsNullOrEmpty(codeComparerFolder))
                {
                    SetInitializationError(FolderCompare_Frame_Strings.CodeCompare_Not_Installed_Warning_Message);
                }

                cmdFilePath = Path.Combine(codeComparerFolder, cmdFileName);
                // The file check runs only when no error is recorded yet, so the not-installed
                // message is not replaced by a missing-file message.
                if (string.IsNullOrEmpty(InitializationError) && !File.Exists(cmdFilePath))
                {
                    SetInitializationError(cmdFilePath + FolderCompare_Frame_Strings.FileDoesntExistErrorText);
                }

                // The comparer is created even when an error was recorded, so InitializationError
                // must be checked after reading Comparer.
                _comparer = new CodeCompareFileComparer(cmdFilePath, FolderCompare_Frame_Strings.CodeCompareCommandLineFormat);
            }

            return _comparer;
        }
    }

    /// <summary>
    /// Stays null until Comparer has been read at least once.
    /// </summary>
    public static string InitializationError
    {
        get { return initializationError; }
    }
  }

  [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
  public class CollapseAllAction : IAction, ICaptionProvider
  {
    private readonly FolderCompareControl _compareControl;

    public CollapseAllAction(FolderCompareControl compareControl)
    {
      _compareControl = compareControl;
    }

#region IAction Members

    public bool Enabled
    {
        // Disabled when the result is null or empty, or while the control reports that it is busy.
        get { return _compareControl.CompareResult != null && _compareControl.CompareResult.Count > 0 && !_compareControl.IsBusy; }
    }

    public string Description { get { return FolderCompare_Frame_Strings.CollapseAllDescription; } }

    /// <summary>
    /// Executes a menu command.
    /// </summary>
    /// <returns>
    /// Returns true if the action was executed; otherwise, false.
    /// </returns>
    public bool Execute(params object[] args)
    {
        // Returns true unconditionally; the Enabled conditions are not checked again here.
        _compareControl.CompareResultTreeView.CollapseRecursive();

      return true;
    }
    #endregion

#region ICaptionProvider Members

    public string Caption { get { return FolderCompare_Frame_Strings.CollapseAllCaption; } }

#endregion
  }
}
