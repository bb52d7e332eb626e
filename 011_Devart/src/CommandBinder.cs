/*
 * Maps the package's menu and toolbar command IDs to the action types that handle them, and
 * intercepts the shell's standard Exit command. RegisterCommandHandlers pairs a command set GUID
 * and numeric ID with a handler type for the ActionDispatcher base. The nested filter reaches the
 * owning package only through the dispatcher it is handed, so it relies on that dispatcher being a
 * CommandBinder.
 */
using System;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio;
using System.Windows.Forms;
using Devart.Common.IoC;
using Devart.Common.Global;
using Devart.Common.Diagnostics;
using Devart.Shell.Utils;
using Devart.FileCompare;
using Devart.CodeCompare;
using Devart.CodeCompare.Vs;
using Devart.CodeCompare.Commands;
using Microsoft.VisualStudio.Shell;

/// <summary>
/// Provides command table for this VS integration.
/// </summary>
internal sealed class CommandBinder : ActionDispatcher
{
  /// <summary>
  /// Owning package. Only AltKeyCommandFilter reads it, by casting the dispatcher it receives back
  /// to CommandBinder.
  /// </summary>
  private readonly VsCodeComparePackage package;

  public CommandBinder(VsCodeComparePackage package)
    : base(null)
  {
    this.package = package;
  }

  /// <summary>
  /// Registers types rather than instances, and several IDs share one type: 256 and 260 go to
  /// VsCreateFileCompareAction, 259 and 261 to VsCreateFolderCompareAction, and 257 and 262 to
  /// VsCreateFromExistingAction. A change to one of those types therefore affects both commands.
  /// </summary>
  protected override void RegisterCommandHandlers()
  {
    // The shell's own Exit command from the standard 97 command set, not a package command, is
    // routed through AltKeyCommandFilter so that exiting can be intercepted.
    RegisterActionHandler(typeof(VSConstants.VSStd97CmdID).GUID, (int)VSConstants.VSStd97CmdID.Exit, typeof(AltKeyCommandFilter));

    // Create File_Compare_* group
    RegisterActionHandler(CommandGuids.MainCommandSetGuid, 256, typeof(VsCreateFileCompareAction));
    RegisterActionHandler(CommandGuids.MainCommandSetGuid, 260, typeof(VsCreateFileCompareAction));
    RegisterActionHandler(CommandGuids.MainCommandSetGuid, 257, typeof(VsCreateFromExistingAction));
    RegisterActionHandler(CommandGuids.MainCommandSetGuid, 258, typeof(VsCreateFromThisDocumentAction));
    RegisterActionHandler(CommandGuids.MainCommandSetGuid, 259, typeof(VsCreateFolderCompareAction));
    RegisterActionHandler(CommandGuids.MainCommandSetGuid, 261, typeof(VsCreateFolderCompareAction));
    RegisterActionHandler(CommandGuids.MainCommandSetGuid, 262, typeof(VsCreateFromExistingAction));

    // Create Help group
    RegisterActionHandler(CommandGuids.MainCommandSetGuid, 290, typeof(VsAboutAction));
    RegisterActionHandler(CommandGuids.MainCommandSetGuid, 291, typeof(FeedbackAction));
    RegisterActionHandler(CommandGuids.MainCommandSetGuid, 294, typeof(VSRegisterProductAction));
    RegisterActionHandler(CommandGuids.MainCommandSetGuid, 293, typeof(GoProAction));
    RegisterActionHandler(CommandGuids.MainCommandSetGuid, 289, typeof(VsHelpAction));
    RegisterActionHandler(CommandGuids.MainCommandSetGuid, 292, typeof(VsCheckForUpdatesAction));

    // Create Tools group
    RegisterActionHandler(CommandGuids.MainCommandSetGuid, 288, typeof(VsOptionsAction));

    // Create Window group
    RegisterActionHandler(CommandGuids.MainCommandSetGuid, 273, typeof(VsShowDiffExplorerAction));

    // Toolstrip button commands
    RegisterActionHandler(CommandGuids.MainCommandSetGuid, 336, typeof(SNHideIdenticalMembersAction));
    RegisterActionHandler(CommandGuids.MainCommandSetGuid, 337, typeof(SNSortByTypeAndAlphabeticalAction));

  }

  private sealed class AltKeyCommandFilter : ActionDispatcher.CommandHandler2
  {
    #region ICommandTarget Members

    /// <summary>
    /// Acts only while Alt is held and the package's ConfirmCloseComparisons returns true. In that
    /// case S_OK reports Exit as handled here. In every other case OLECMDERR_E_NOTSUPPORTED reports
    /// that this handler did not process it.
    /// </summary>
    public int Exec(ActionDispatcher table, IActionService actions, CommandContext group, IntPtr pvaIn, IntPtr pvaOut)
    {
      if ((Control.ModifierKeys & Keys.Alt) != 0)
      {
        // The cast yields null for any other dispatcher type, and the filter then declines the
        // command.
        CommandBinder thisTable = table as CommandBinder;
        if (thisTable != null && thisTable.package.ConfirmCloseComparisons())
          return VSConstants.S_OK;
      }
      return VSConstants.OLECMDERR_E_NOTSUPPORTED;
    }

    /// <summary>
    /// Always declines status queries, so this filter never changes Exit's enabled or visible
    /// state.
    /// </summary>
    public int QueryStatus(ActionDispatcher table, IActionService actions, CommandContext group, OLECMD[] prgCmds, IntPtr pCmdText)
    {
      return VSConstants.OLECMDERR_E_NOTSUPPORTED;
    }

    #endregion
  }
}
