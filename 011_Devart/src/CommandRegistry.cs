/*
 * Maps command IDs in two command groups to the actions or handlers that serve them, and defines
 * three handlers for commands that need more than a plain action. RegisterCommands pairs a
 * command-set GUID and a numeric ID with a type. The nested handlers look up actions through
 * IActionService on every call. Each handler returns UnknownCommandGroup when its action is
 * missing, so the dispatcher's caller sees the command as not handled here. The language-choice
 * handlers move strings and string arrays across the COM boundary as native VARIANTs.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

using Devart.Common.IoC;

using Devart.CodeCompare.Vs;
using Devart.FileCompare;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;

internal sealed class CommandRegistry : ActionDispatcher
{
  /// <summary>
  /// Returned whenever the needed action is absent. The unchecked cast is required because the hex
  /// literal is above int.MaxValue and would not compile as an int constant otherwise.
  /// </summary>
  private const int UnknownCommandGroup = unchecked((int)0x80040104);

  public CommandRegistry(ActionDispatcher parent)
    : base(parent)
  {
  }

  /// <summary>
  /// Each registration is keyed by the GUID and ID pair, so one number can mean different commands
  /// in different groups. For example, 274 is SwapLeftRightAction under MainCommandSetGuid and
  /// ChooseExtensionExecutor under CompareCommandSetGuid. Action types and the nested
  /// CommandHandler2 types are registered side by side.
  /// </summary>
  protected override void RegisterCommands()
  {
    RegisterCommand(CommandGuids.MainCommandSetGuid, 274, typeof(SwapLeftRightAction));
    RegisterCommand(CommandGuids.MainCommandSetGuid, 275, typeof(SwapLeftCenterAction));
    RegisterCommand(CommandGuids.MainCommandSetGuid, 276, typeof(SwapRightCenterAction));
    RegisterCommand(CommandGuids.MainCommandSetGuid, 272, typeof(ToggleUnchangedRegionsAction));
    RegisterCommand(CommandGuids.MainCommandSetGuid, 277, typeof(StartRefreshAction));
    RegisterCommand(CommandGuids.MainCommandSetGuid, 304, typeof(ActivateFirstAction));
    RegisterCommand(CommandGuids.MainCommandSetGuid, 305, typeof(ActivateSecondAction));
    RegisterCommand(CommandGuids.MainCommandSetGuid, 306, typeof(ActivateThirdAction));
    RegisterCommand(CommandGuids.MainCommandSetGuid, 307, typeof(ActivateFirstPathAction));
    RegisterCommand(CommandGuids.MainCommandSetGuid, 308, typeof(ActivateSecondPathAction));
    RegisterCommand(CommandGuids.MainCommandSetGuid, 309, typeof(ActivateThirdPathAction));
    RegisterCommand(CommandGuids.MainCommandSetGuid, 404, typeof(CycleInputFocusByTabAction));
    RegisterCommand(CommandGuids.MainCommandSetGuid, 403, typeof(AcceptBaseAction));
    RegisterCommand(CommandGuids.MainCommandSetGuid, 402, typeof(AcceptMineAction));
    RegisterCommand(CommandGuids.MainCommandSetGuid, 400, typeof(AcceptResultAction));
    RegisterCommand(CommandGuids.MainCommandSetGuid, 401, typeof(AcceptTheirsAction));
    RegisterCommand(CommandGuids.MainCommandSetGuid, 352, typeof(MergeReplaceToLeftAction));
    RegisterCommand(CommandGuids.MainCommandSetGuid, 353, typeof(MergeReplaceToRightAction));
    RegisterCommand(CommandGuids.MainCommandSetGuid, 354, typeof(MergeReplaceAllToLeftAction));
    RegisterCommand(CommandGuids.MainCommandSetGuid, 355, typeof(MergeReplaceAllToRightAction));

    // The three nested handler types are registered under the compare group (8704, 274 and 275);
    // the remaining entries map IDs to action types.
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 8704, typeof(SymbolComparisonStatusCommand));
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 274, typeof(ChooseExtensionExecutor));
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 275, typeof(LanguageListCommand));
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 256, typeof(NavigateToNextAction));
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 257, typeof(NavigateToPreviousAction));
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 260, typeof(NavigateToNextConflictAction));
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 261, typeof(NavigateToPreviousConflictAction));
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 259, typeof(StructureComparisonAction));
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 258, typeof(SynchronizeScrollbarsAction));
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 262, typeof(IgnoreWhitespacesAction));
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 263, typeof(IgnoreCommentsAction));
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 265, typeof(IgnoreCaseAction));
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 264, typeof(IgnoreLineBreaksAction));
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 266, typeof(SimilarLinesDetectionAction));
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 272, typeof(SymbolComparisonBySymbolAction));
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 273, typeof(FileComparisonByWordAction));
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 276, typeof(FileComparisonByLineAction));
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 292, typeof(MergeInsertAfterToLeftAction));
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 293, typeof(MergeInsertAfterToRightAction));
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 290, typeof(MergeInsertBeforeToLeftAction));
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 291, typeof(MergeInsertBeforeToRightAction));
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 294, typeof(MergeRemoveCurrentBlockAction));
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 320, typeof(LeftCenterRightViewModeAction));
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 321, typeof(CenterRightViewModeAction));
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 323, typeof(LeftRightViewModeAction));
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 322, typeof(LeftCenterViewModeAction));
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 324, typeof(LeftRightBottomViewModeAction));
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 325, typeof(ShowBaseFileAction));
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 326, typeof(HorizontalLayoutAction));
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 277, typeof(OpenFirstFileAction));
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 278, typeof(OpenSecondFileAction));
    RegisterCommand(CommandGuids.CompareCommandSetGuid, 279, typeof(OpenThirdFileAction));

    // One action per language choice under the main group; a language can also be chosen by name
    // through ChooseExtensionExecutor.
    RegisterCommand(CommandGuids.MainCommandSetGuid, 368, typeof(VsChooseCSExtensionAction));
    RegisterCommand(CommandGuids.MainCommandSetGuid, 369, typeof(VsChooseCppExtensionAction));
    RegisterCommand(CommandGuids.MainCommandSetGuid, 370, typeof(VsChooseHTMLExtensionAction));
    RegisterCommand(CommandGuids.MainCommandSetGuid, 371, typeof(VsChooseTextExtensionAction));
    RegisterCommand(CommandGuids.MainCommandSetGuid, 372, typeof(VsChooseVBExtensionAction));
    RegisterCommand(CommandGuids.MainCommandSetGuid, 373, typeof(VsChooseXMLExtensionAction));
    RegisterCommand(CommandGuids.MainCommandSetGuid, 374, typeof(VsChooseAssemblerExtensionAction));
    RegisterCommand(CommandGuids.MainCommandSetGuid, 375, typeof(VsChoosePascalExtensionAction));
    RegisterCommand(CommandGuids.MainCommandSetGuid, 376, typeof(VsChoosePHPExtensionAction));
    RegisterCommand(CommandGuids.MainCommandSetGuid, 377, typeof(VsChoosePythonExtensionAction));
    RegisterCommand(CommandGuids.MainCommandSetGuid, 384, typeof(VsChooseSQLExtensionAction));
    RegisterCommand(CommandGuids.MainCommandSetGuid, 385, typeof(VsChooseJavaScriptExtensionAction));
    RegisterCommand(CommandGuids.MainCommandSetGuid, 386, typeof(VsChooseTypeScriptExtensionAction));
  }

  /// <summary>
  /// Serves the language choice in both directions. A non-null pvaIn carries a language name to
  /// apply, and a null pvaIn with a non-null pvaOut asks for the current language.
  /// </summary>
  protected sealed class ChooseExtensionExecutor : ActionDispatcher.CommandHandler2
  {
    /// <summary>
    /// Static, so the guard is shared by every instance of this handler.
    /// </summary>
    private static bool isExecuting;

    /// <summary>
    /// The action check runs before the argument check, so a missing action yields
    /// UnknownCommandGroup even when both pointers are zero.
    /// </summary>
    public int Execute(ActionDispatcher dispatcher, IActionService actionService, CommandContext context, IntPtr pvaIn, IntPtr pvaOut)
    {
      if (!actionService.HasAction<VsChooseExtensionAction>())
      {
        return UnknownCommandGroup;
      }

      VsChooseExtensionAction action = actionService.GetAction<VsChooseExtensionAction>();
      string languageName;

      if (pvaIn == IntPtr.Zero && pvaOut == IntPtr.Zero)
      {
        return VSConstants.E_INVALIDARG;
      }

      if (pvaIn != IntPtr.Zero)
      {
        // A call that arrives while the flag is set returns S_OK and does nothing. Because the
        // finally clears the flag as soon as the work item is queued, the guard covers only the
        // synchronous read of pvaIn, not the later action.Execute on the pool thread.
        if (isExecuting)
        {
          return VSConstants.S_OK;
        }

        isExecuting = true;
        try
        {
          languageName = string.Empty;
          // Only a VT_BSTR variant is read. Any other variant type leaves languageName empty,
          // nothing is queued, and S_OK is still returned.
          NativeVariant variant = (NativeVariant)Marshal.PtrToStructure(pvaIn, typeof(NativeVariant));
          if (variant.VariantType == (int)VarEnum.VT_BSTR)
          {
            // For a VT_BSTR variant the Data field holds the BSTR pointer, which is copied into a
            // managed string here.
            languageName = Marshal.PtrToStringBSTR(new IntPtr(variant.Data));
          }

          if (languageName != string.Empty)
          {
            // The action runs later on a thread-pool thread, so Execute returns S_OK before the
            // language is applied. A failure there cannot reach the caller and is passed to
            // HandleException under the "ChooseExtension" label instead.
            ThreadPool.QueueUserWorkItem(state =>
            {
              try
              {
                SafeInvoker.Invoke(new Action(() => action.Execute(languageName)), null);
              }
              catch (Exception ex)
              {
                VsOperationFailedProvider.HandleException("ChooseExtension", ex);
              }
            });
          }
        }
        finally
        {
          isExecuting = false;
        }
      }
      else if (((NativeVariant)Marshal.PtrToStructure(pvaOut, typeof(NativeVariant))).VariantType == (int)VarEnum.VT_BSTR)
      {
        // Reached only when pvaIn is zero and the caller's pvaOut variant is already typed
        // VT_BSTR. The current language name overwrites it; for any other type pvaOut is left
        // untouched.
        Marshal.GetNativeVariantForObject<string>(action.CurrentLanguage, pvaOut);
      }

      return VSConstants.S_OK;
    }

    /// <summary>
    /// Enabled, checked and text state come from the dispatcher's view of the action, not from this
    /// handler.
    /// </summary>
    public int QueryStatus(ActionDispatcher dispatcher, IActionService actionService, CommandContext context, OLECMD[] commands, IntPtr pCmdText)
    {
      if (actionService.HasAction<VsChooseExtensionAction>())
      {
        dispatcher.UpdateCommandStatus(actionService.GetAction<VsChooseExtensionAction>(), commands, pCmdText);
        return VSConstants.S_OK;
      }
      return UnknownCommandGroup;
    }
  }

  /// <summary>
  /// Writes the language names as an array into pvaOut when its type is VT_EMPTY or VT_ARRAY. Either way,
  /// S_OK is returned once the action exists.
  /// </summary>
  protected sealed class LanguageListCommand : ActionDispatcher.CommandHandler2
  {
    /// <summary>
    /// pvaOut is read as a VARIANT before its type is checked, so the caller must pass a valid
    /// pointer here.
    /// </summary>
    public int Execute(ActionDispatcher dispatcher, IActionService actionService, CommandContext context, IntPtr pvaIn, IntPtr pvaOut)
    {
      if (actionService.HasAction<VsChooseExtensionAction>())
      {
        VsChooseExtensionAction action = actionService.GetAction<VsChooseExtensionAction>();
        int variantType = ((NativeVariant)Marshal.PtrToStructure(pvaOut, typeof(NativeVariant))).VariantType;
        if (variantType == (int)VarEnum.VT_EMPTY || variantType == (int)VarEnum.VT_ARRAY)
        {
          Marshal.GetNativeVariantForObject<string[]>(action.LanguageList, pvaOut);
        }
        return VSConstants.S_OK;
      }
      return UnknownCommandGroup;
    }

    public int QueryStatus(ActionDispatcher dispatcher, IActionService actionService, CommandContext context, OLECMD[] commands, IntPtr pCmdText)
    {
      if (actionService.HasAction<VsChooseExtensionAction>())
      {
        dispatcher.UpdateCommandStatus(actionService.GetAction<VsChooseExtensionAction>(), commands, pCmdText);
        return VSConstants.S_OK;
      }
      return UnknownCommandGroup;
    }
  }

  /// <summary>
  /// Reports one combined status for the symbol-comparison options and has no action of its own.
  /// </summary>
  protected sealed class SymbolComparisonStatusCommand : ActionDispatcher.CommandHandler2
  {
    /// <summary>
    /// Always reports the command as not handled, so executing it never does anything here.
    /// </summary>
    public int Execute(ActionDispatcher dispatcher, IActionService actionService, CommandContext context, IntPtr pvaIn, IntPtr pvaOut)
    {
      return UnknownCommandGroup;
    }

    /// <summary>
    /// SUPPORTED is written first, so cmdf keeps that flag even when the method then returns
    /// UnknownCommandGroup because an action is missing.
    /// </summary>
    public int QueryStatus(ActionDispatcher dispatcher, IActionService actionService, CommandContext context, OLECMD[] commands, IntPtr pCmdText)
    {
      commands[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED;

      SymbolComparisonBySymbolAction bySymbolAction = null;
      if (actionService.HasAction<SymbolComparisonBySymbolAction>())
      {
        bySymbolAction = actionService.GetAction<SymbolComparisonBySymbolAction>();
      }

      SymbolComparisonByWordAction byWordAction = null;
      if (actionService.HasAction<SymbolComparisonByWordAction>())
      {
        byWordAction = actionService.GetAction<SymbolComparisonByWordAction>();
      }

      // Both actions must exist. The command is enabled if either one is enabled and latched if
      // either one is latched; for example, by-symbol disabled and by-word enabled still gives
      // ENABLED.
      if (bySymbolAction != null && byWordAction != null)
      {
        if (bySymbolAction.Enabled || byWordAction.Enabled)
        {
          commands[0].cmdf |= (uint)OLECMDF.OLECMDF_ENABLED;
        }
        if (bySymbolAction.Latched || byWordAction.Latched)
        {
          commands[0].cmdf |= (uint)OLECMDF.OLECMDF_LATCHED;
        }
        return VSConstants.S_OK;
      }
      return UnknownCommandGroup;
    }
  }
}
