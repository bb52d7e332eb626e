/*
 * Builds the whole command and menu layout for the comparison UI in one pass, with no state of its
 * own. SetupUI fetches the command, command-bar and UI-context services, then registers every
 * command, three UI contexts, the toolbars, sub menus and one popup menu. It then places command
 * controls onto those bars and finally ties bar and tool-window visibility to the contexts.
 * Controls find their commands by the same pair of command ID and group GUID used at registration.
 * Sub bars and controls find their parents by bar ID, so the sections run in this fixed order and
 * the visibility calls come last.
 */
using System;

using Devart.Shell;

namespace Devart.CodeCompare.Studio
{
	/// <summary>
	/// Static holder with no fields; every effect of SetupUI lands in the services it reads from
	/// ServiceManager.
	/// </summary>
	public static class CodeCompareUI
	{
		/// <summary>
		/// Nothing records that setup has run, so a second call repeats every Add and Register call
		/// against the same services. What the services do with those repeats is up to them.
		/// </summary>
		public static void SetupUI()
		{
			// The three services are read once into locals and used throughout. If any of these
			// properties yields null, the first call through that local throws
			// NullReferenceException and setup stops, keeping only the registrations made before
			// it.
			ICommandService commands = ServiceManager.Commands;
			ICommandBarService commandBars = ServiceManager.CommandBars;
			IUIContextsService uiContexts = ServiceManager.UIContexts;

			#region Add Commands

			// Each AddCommand call passes, in order: the command ID, a group GUID from
			// CommandGroups, a group name, display text and tooltip from CodeCompareSR, a number,
			// and a CommandBehaviour. The number is -1 for many commands, and several commands
			// share one value; ReplaceToLeftCmd here and CopyToLeftCmd further down both pass
			// 10029. This first block pairs GetTextCompareGroup with GetBaseGroupName.
			commands.AddCommand(CodeCompareIDs.NewFileCompareCmd, CommandGroups.GetTextCompareGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.NewFileCompareCmdText, CodeCompareSR.NewFileCompareCmdToolTip, 10000, Devart.Shell.CommandBehaviour.Default);
			
			// Unlike its neighbours, CreateFromExistingCmd passes -1 and CheckButton. It is placed
			// on only one bar below, the File menu, at 420.
			commands.AddCommand(CodeCompareIDs.CreateFromExistingCmd, CommandGroups.GetTextCompareGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.CreateFromExistingCmdText, CodeCompareSR.CreateFromExistingCmdToolTip, -1, Devart.Shell.CommandBehaviour.CheckButton);
			
			// Although it starts a folder comparison, this command sits in the text compare group.
			// Both bar controls that place it, on the standard toolbar and the File menu, pass
			// that same group, and they must keep matching it.
			commands.AddCommand(CodeCompareIDs.NewFolderCompareCmd, CommandGroups.GetTextCompareGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.NewFolderCompareCmdText, CodeCompareSR.NewFolderCompareCmdToolTip, 10013, Devart.Shell.CommandBehaviour.Default);

			commands.AddCommand(CodeCompareIDs.ViewStructureNavigatorCmd, CommandGroups.GetTextCompareGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.ViewStructureNavigatorCmdText, CodeCompareSR.ViewStructureNavigatorCmdToolTip, 10014, Devart.Shell.CommandBehaviour.Default);
			
			// Smart collapse is placed twice below: on the compare toolbar at 10 and in the
			// changes menu at 310, each time with the text compare group.
			commands.AddCommand(CodeCompareIDs.SmartCollapseCmd, CommandGroups.GetTextCompareGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.SmartCollapseCmdText, CodeCompareSR.SmartCollapseCmdToolTip, 10007, Devart.Shell.CommandBehaviour.CheckButton);

			// StartRefreshCmd is registered once but placed three times: on the standard toolbar
			// at 310 with BeginGroup, in the file compare menu at 10, and in the folder compare
			// menu at 110. All three placements use the text compare group, so one registration
			// serves both kinds of comparison.
			commands.AddCommand(CodeCompareIDs.StartRefreshCmd, CommandGroups.GetTextCompareGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.StartRefreshCmdText, CodeCompareSR.StartRefreshCmdToolTip, 10024, Devart.Shell.CommandBehaviour.CheckButton);

			// No AddBarControl call in this method places CloseCurrentTabCmd. Its tooltip key,
			// CloseCurrentTabToolTip, lacks the Cmd infix that most keys carry, so the key name
			// must be kept exactly as it stands in CodeCompareSR.
			commands.AddCommand(CodeCompareIDs.CloseCurrentTabCmd, CommandGroups.GetTextCompareGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.CloseCurrentTabCmdText, CodeCompareSR.CloseCurrentTabToolTip, -1, Devart.Shell.CommandBehaviour.Default);

			// Swap left/right is placed in three bars: the standard toolbar at 410, the folder
			// compare menu at 210 and the layout menu at 110. The two swaps involving the center
			// pane below appear only in the layout menu, at 120 and 130.
			commands.AddCommand(CodeCompareIDs.SwapLeftRightCmd, CommandGroups.GetTextCompareGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.SwapLeftRightCmdText, CodeCompareSR.SwapLeftRightCmdToolTip, 10002, Devart.Shell.CommandBehaviour.CheckButton);

			commands.AddCommand(CodeCompareIDs.SwapLeftCenterCmd, CommandGroups.GetTextCompareGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.SwapLeftCenterCmdText, CodeCompareSR.SwapLeftCenterCmdToolTip, -1, Devart.Shell.CommandBehaviour.CheckButton);

			commands.AddCommand(CodeCompareIDs.SwapRightCenterCmd, CommandGroups.GetTextCompareGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.SwapRightCenterCmdText, CodeCompareSR.SwapRightCenterCmdToolTip, -1, Devart.Shell.CommandBehaviour.CheckButton);
			
			// ReplaceToLeftCmd and ReplaceToRightCmd pass 10029 and 10028. CopyToLeftCmd and
			// CopyToRightCmd reuse exactly these two numbers in the folder-compare block. On the
			// compare toolbar the right-hand replacement is placed first (310), before the left
			// (320).
			commands.AddCommand(CodeCompareIDs.ReplaceToLeftCmd, CommandGroups.GetTextCompareGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.ReplaceToLeftCmdText, CodeCompareSR.ReplaceToLeftCmdToolTip, 10029, Devart.Shell.CommandBehaviour.CheckButton);
			
			commands.AddCommand(CodeCompareIDs.ReplaceToRightCmd, CommandGroups.GetTextCompareGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.ReplaceToRightCmdText, CodeCompareSR.ReplaceToRightCmdToolTip, 10028, Devart.Shell.CommandBehaviour.CheckButton);

			// The replace-all pair passes 10031 and 10030, again shared with the copy-all pair
			// below. Both toolbar and changes menu place the right-hand variant before the left
			// one.
			commands.AddCommand(CodeCompareIDs.ReplaceAllToLeftCmd, CommandGroups.GetTextCompareGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.ReplaceAllToLeftCmdText, CodeCompareSR.ReplaceAllToLeftCmdToolTip, 10031, Devart.Shell.CommandBehaviour.CheckButton);
			
			commands.AddCommand(CodeCompareIDs.ReplaceAllToRightCmd, CommandGroups.GetTextCompareGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.ReplaceAllToRightCmdText, CodeCompareSR.ReplaceAllToRightCmdToolTip, 10030, Devart.Shell.CommandBehaviour.CheckButton);
			
			// The three open-file commands use CheckArrowButton, yet they are placed as plain
			// Button controls in the File menu at 500, 501 and 502. The folder-opening commands
			// registered at the end take the same two numbers, 10009 and 10010.
			commands.AddCommand(CodeCompareIDs.OpenFirstFileCmd, CommandGroups.GetTextCompareGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.OpenFirstFileCmdText, CodeCompareSR.OpenFirstFileCmdToolTip, 10009, Devart.Shell.CommandBehaviour.CheckArrowButton);
			
			commands.AddCommand(CodeCompareIDs.OpenSecondFileCmd, CommandGroups.GetTextCompareGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.OpenSecondFileCmdText, CodeCompareSR.OpenSecondFileCmdToolTip, 10010, Devart.Shell.CommandBehaviour.CheckArrowButton);

			commands.AddCommand(CodeCompareIDs.OpenThirdFileCmd, CommandGroups.GetTextCompareGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.OpenThirdFileCmdText, CodeCompareSR.OpenThirdFileCmdToolTip, 10011, Devart.Shell.CommandBehaviour.CheckArrowButton);

			// GoProCmd is placed in the Helps bar at 3040 with BeginGroup, after two Helps entries
			// that use UnknownContextGuid.
			commands.AddCommand(CodeCompareIDs.GoProCmd, CommandGroups.GetTextCompareGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.GoProCmdText, CodeCompareSR.GoProCmdToolTip, 10032, Devart.Shell.CommandBehaviour.CheckArrowButton);

			// The merge block switches to GetMergeGroup but keeps GetBaseGroupName.
			// AcceptResultCmd is the one command used both as the owning command of the popup menu
			// created below and as a control on three bars: the three-way toolbar, the popup
			// itself and the changes menu.
			commands.AddCommand(CodeCompareIDs.AcceptResultCmd, CommandGroups.GetMergeGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.AcceptResultCmdText, CodeCompareSR.AcceptResultCmdToolTip, 10033, Devart.Shell.CommandBehaviour.CheckButton);

			// Theirs, mine and base pass 10034, 10036 and 10035, so the numbers do not follow
			// registration order. They are placed in the popup and the changes menu in the order
			// theirs, mine, base.
			commands.AddCommand(CodeCompareIDs.AcceptTheirsCmd, CommandGroups.GetMergeGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.AcceptTheirsCmdText, CodeCompareSR.AcceptTheirsCmdToolTip, 10034, Devart.Shell.CommandBehaviour.CheckButton);

			commands.AddCommand(CodeCompareIDs.AcceptMineCmd, CommandGroups.GetMergeGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.AcceptMineCmdText, CodeCompareSR.AcceptMineCmdToolTip, 10036, Devart.Shell.CommandBehaviour.CheckButton);

			commands.AddCommand(CodeCompareIDs.AcceptBaseCmd, CommandGroups.GetMergeGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.AcceptBaseCmdText, CodeCompareSR.AcceptBaseCmdToolTip, 10035, Devart.Shell.CommandBehaviour.CheckButton);
			
			// The conflict navigation pair goes on the three-way toolbar at 210 and 220, and in
			// the changes menu at 200 and 210.
			commands.AddCommand(CodeCompareIDs.NextConflictCmd, CommandGroups.GetMergeGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.NextConflictCmdText, CodeCompareSR.NextConflictCmdToolTip, 10026, Devart.Shell.CommandBehaviour.CheckButton);
			
			commands.AddCommand(CodeCompareIDs.PreviousConflictCmd, CommandGroups.GetMergeGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.PreviousConflictCmdText, CodeCompareSR.PreviousConflictCmdToolTip, 10027, Devart.Shell.CommandBehaviour.CheckButton);

			// ShowBaseFileCmd is placed at 1 on the three-way toolbar, ahead of the split button
			// at 110, and at 10 in the layout menu.
			commands.AddCommand(CodeCompareIDs.ShowBaseFileCmd, CommandGroups.GetMergeGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.ShowBaseFileCmdText, CodeCompareSR.ShowBaseFileCmdToolTip, 10022, Devart.Shell.CommandBehaviour.CheckButton);

			// From here the file-compare block uses GetFileCompareGroup with GetSubGroupName.
			// CycleInputFocusByTabCmd is the only command in this method with Management
			// behaviour; it is placed first in the changes menu, at 10.
			commands.AddCommand(CodeCompareIDs.CycleInputFocusByTabCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.CycleInputFocusByTabCmdText, CodeCompareSR.CycleInputFocusByTabCmdToolTip, -1, Devart.Shell.CommandBehaviour.Management);
			
			// The six activation commands registered here get no bar control in this method.
			// ActivateFirstCmd, ActivateSecondCmd and their Path variants are registered again
			// under the layout group further down. ActivateThirdCmd and ActivateThirdPathCmd exist
			// only here.
			commands.AddCommand(CodeCompareIDs.ActivateFirstCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.ActivateFirstCmdText, CodeCompareSR.ActivateFirstCmdToolTip, -1, Devart.Shell.CommandBehaviour.CheckButton);
			
			commands.AddCommand(CodeCompareIDs.ActivateSecondCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.ActivateSecondCmdText, CodeCompareSR.ActivateSecondCmdToolTip, -1, Devart.Shell.CommandBehaviour.CheckButton);
			
			commands.AddCommand(CodeCompareIDs.ActivateThirdCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.ActivateThirdCmdText, CodeCompareSR.ActivateThirdCmdToolTip, -1, Devart.Shell.CommandBehaviour.CheckButton);
			
			commands.AddCommand(CodeCompareIDs.ActivateFirstPathCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.ActivateFirstPathCmdText, CodeCompareSR.ActivateFirstPathCmdToolTip, -1, Devart.Shell.CommandBehaviour.CheckButton);
			
			commands.AddCommand(CodeCompareIDs.ActivateSecondPathCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.ActivateSecondPathCmdText, CodeCompareSR.ActivateSecondPathCmdToolTip, -1, Devart.Shell.CommandBehaviour.CheckButton);
			
			commands.AddCommand(CodeCompareIDs.ActivateThirdPathCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.ActivateThirdPathCmdText, CodeCompareSR.ActivateThirdPathCmdToolTip, -1, Devart.Shell.CommandBehaviour.CheckButton);
			
			// NextChangeCmd and PreviousChangeCmd share text, tooltip and the numbers 10003/10004
			// with FCNextChangeCmd and FCPreviousChangeCmd, but the IDs and groups differ. The
			// compare toolbar and changes menu use these; the folder toolbar and folder changes
			// menu use the FC pair.
			commands.AddCommand(CodeCompareIDs.NextChangeCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.NextChangeCmdText, CodeCompareSR.NextChangeCmdToolTip, 10003, Devart.Shell.CommandBehaviour.CheckButton);
			
			commands.AddCommand(CodeCompareIDs.PreviousChangeCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.PreviousChangeCmdText, CodeCompareSR.PreviousChangeCmdToolTip, 10004, Devart.Shell.CommandBehaviour.CheckButton);

			// Scrollbar synchronization is placed in the file compare menu at 650, after the
			// text-comparison sub menu that sits at 620 in the same menu.
			commands.AddCommand(CodeCompareIDs.SynchronizeScrollbarsCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.SynchronizeScrollbarsCmdText, CodeCompareSR.SynchronizeScrollbarsCmdToolTip, -1, Devart.Shell.CommandBehaviour.CheckButton);
			
			// Structure comparison appears on the compare toolbar at 520, just after the language
			// combo box at 510, and in the file compare menu at 510.
			commands.AddCommand(CodeCompareIDs.StructureComparisonCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.StructureComparisonCmdText, CodeCompareSR.StructureComparisonCmdToolTip, 10012, Devart.Shell.CommandBehaviour.CheckButton);
			
			// The three symbol-comparison modes are placed in the compare-text sub menu in the
			// order lines (620), symbols (630), words (640), which is not the order registered
			// here.
			commands.AddCommand(CodeCompareIDs.SymbolComparisonBySymbolsCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.SymbolComparisonBySymbolsCmdText, CodeCompareSR.SymbolComparisonBySymbolsCmdToolTip, -1, Devart.Shell.CommandBehaviour.CheckButton);
			
			commands.AddCommand(CodeCompareIDs.SymbolComparisonByLinesCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.SymbolComparisonByLinesCmdText, CodeCompareSR.SymbolComparisonByLinesCmdToolTip, -1, Devart.Shell.CommandBehaviour.CheckButton);
			
			commands.AddCommand(CodeCompareIDs.SymbolComparisonByWordsCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.SymbolComparisonByWordsCmdText, CodeCompareSR.SymbolComparisonByWordsCmdToolTip, -1, Devart.Shell.CommandBehaviour.CheckButton);
			
			// Placeholder and CheckButton are combined with a bitwise OR, so CommandBehaviour
			// values combine as flags. This command backs the combo box added to the compare
			// toolbar, while the per-language commands after it use Default and go into the
			// languages sub menu.
			commands.AddCommand(CodeCompareIDs.ChooseLanguageCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.ChooseLanguageCmdText, CodeCompareSR.ChooseLanguageCmdToolTip, -1, Devart.Shell.CommandBehaviour.Placeholder | Devart.Shell.CommandBehaviour.CheckButton);
			
			// The C# entry pairs ChooseCSharpLanguageCmdText with ChooseCSharpCmdToolTip, two
			// different name stems. The twelve language commands are placed at 310 through 321 in
			// the same order they are registered here.
			commands.AddCommand(CodeCompareIDs.ChooseCSharpLanguageCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.ChooseCSharpLanguageCmdText, CodeCompareSR.ChooseCSharpCmdToolTip, -1, Devart.Shell.CommandBehaviour.Default);
			
			commands.AddCommand(CodeCompareIDs.ChooseCppCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.ChooseCppCmdText, CodeCompareSR.ChooseCppCmdToolTip, -1, Devart.Shell.CommandBehaviour.Default);
			
			commands.AddCommand(CodeCompareIDs.ChooseCSSCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.ChooseCSSCmdText, CodeCompareSR.ChooseCSSCmdToolTip, -1, Devart.Shell.CommandBehaviour.Default);
			
			commands.AddCommand(CodeCompareIDs.ChooseHTMLCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.ChooseHTMLCmdText, CodeCompareSR.ChooseHTMLCmdToolTip, -1, Devart.Shell.CommandBehaviour.Default);
			
			commands.AddCommand(CodeCompareIDs.ChooseJavaCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.ChooseJavaCmdText, CodeCompareSR.ChooseJavaCmdToolTip, -1, Devart.Shell.CommandBehaviour.Default);
			
			commands.AddCommand(CodeCompareIDs.ChooseJavaScriptCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.ChooseJavaScriptCmdText, CodeCompareSR.ChooseJavaScriptCmdToolTip, -1, Devart.Shell.CommandBehaviour.Default);
			
			commands.AddCommand(CodeCompareIDs.ChoosePascalCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.ChoosePascalCmdText, CodeCompareSR.ChoosePascalCmdToolTip, -1, Devart.Shell.CommandBehaviour.Default);
			
			commands.AddCommand(CodeCompareIDs.ChoosePHPCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.ChoosePHPCmdText, CodeCompareSR.ChoosePHPCmdToolTip, -1, Devart.Shell.CommandBehaviour.Default);
			
			commands.AddCommand(CodeCompareIDs.ChooseSQLCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.ChooseSQLCmdText, CodeCompareSR.ChooseSQLCmdToolTip, -1, Devart.Shell.CommandBehaviour.Default);
			
			commands.AddCommand(CodeCompareIDs.ChooseTextCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.ChooseTextCmdText, CodeCompareSR.ChooseTextCmdToolTip, -1, Devart.Shell.CommandBehaviour.Default);
			
			commands.AddCommand(CodeCompareIDs.ChooseVisualBasicCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.ChooseVisualBasicCmdText, CodeCompareSR.ChooseVisualBasicCmdToolTip, -1, Devart.Shell.CommandBehaviour.Default);
			
			commands.AddCommand(CodeCompareIDs.ChooseXMLCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.ChooseXMLCmdText, CodeCompareSR.ChooseXMLCmdToolTip, -1, Devart.Shell.CommandBehaviour.Default);
			
			// The four insert commands and RemoveCurrentBlockCmd are registered with CheckButton
			// and -1, and none of them is placed on a bar in this method.
			commands.AddCommand(CodeCompareIDs.InsertBeforeToLeftCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.InsertBeforeToLeftCmdText, CodeCompareSR.InsertBeforeToLeftCmdToolTip, -1, Devart.Shell.CommandBehaviour.CheckButton);
			
			commands.AddCommand(CodeCompareIDs.InsertBeforeToRightCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.InsertBeforeToRightCmdText, CodeCompareSR.InsertBeforeToRightCmdToolTip, -1, Devart.Shell.CommandBehaviour.CheckButton);

			commands.AddCommand(CodeCompareIDs.InsertAfterToLeftCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.InsertAfterToLeftCmdText, CodeCompareSR.InsertAfterToLeftCmdToolTip, -1, Devart.Shell.CommandBehaviour.CheckButton);

			commands.AddCommand(CodeCompareIDs.InsertAfterToRightCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.InsertAfterToRightCmdText, CodeCompareSR.InsertAfterToRightCmdToolTip, -1, Devart.Shell.CommandBehaviour.CheckButton);

			commands.AddCommand(CodeCompareIDs.RemoveCurrentBlockCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.RemoveCurrentBlockCmdText, CodeCompareSR.RemoveCurrentBlockCmdToolTip, -1, Devart.Shell.CommandBehaviour.CheckButton);

			// The five view-mode commands pass 10017 through 10021, but they are registered out of
			// that numeric order. Both the layout toolbar (10–50) and the layout menu (210–250)
			// place them as left/right, center/right, left/center, left/center/right,
			// left/right/bottom.
			commands.AddCommand(CodeCompareIDs.LeftCenterRightViewModeCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.LeftCenterRightViewModeCmdText, CodeCompareSR.LeftCenterRightViewModeCmdToolTip, 10017, Devart.Shell.CommandBehaviour.CheckButton);
			
			commands.AddCommand(CodeCompareIDs.LeftRightBottomViewModeCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.LeftRightBottomViewModeCmdText, CodeCompareSR.LeftRightBottomViewModeCmdToolTip, 10021, Devart.Shell.CommandBehaviour.CheckButton);
			
			// Similar-lines detection uses Default and follows the four ignore options in the file
			// compare menu, at 450.
			commands.AddCommand(CodeCompareIDs.SimilarLinesDetectionCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.SimilarLinesDetectionCmdText, CodeCompareSR.SimilarLinesDetectionCmdToolTip, -1, Devart.Shell.CommandBehaviour.Default);
			
			commands.AddCommand(CodeCompareIDs.CenterRightViewModeCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.CenterRightViewModeCmdText, CodeCompareSR.CenterRightViewModeCmdToolTip, 10018, Devart.Shell.CommandBehaviour.CheckButton);
			
			commands.AddCommand(CodeCompareIDs.LeftCenterViewModeCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.LeftCenterViewModeCmdText, CodeCompareSR.LeftCenterViewModeCmdToolTip, 10019, Devart.Shell.CommandBehaviour.CheckButton);
			
			commands.AddCommand(CodeCompareIDs.LeftRightViewModeCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.LeftRightViewModeCmdText, CodeCompareSR.LeftRightViewModeCmdToolTip, 10020, Devart.Shell.CommandBehaviour.CheckButton);
			
			// Horizontal layout (10025) is placed after the view modes on both layout bars, at 120
			// and 320, leaving a numeric gap after the last mode in each.
			commands.AddCommand(CodeCompareIDs.HorizontalLayoutCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.HorizontalLayoutCmdText, CodeCompareSR.HorizontalLayoutCmdToolTip, 10025, Devart.Shell.CommandBehaviour.CheckButton);
			
			// The ignore options use Default, not CheckButton. Only the whitespace option is also
			// put on the compare toolbar; all four go into the file compare menu at 410–440. Its
			// tooltip key omits the Cmd infix.
			commands.AddCommand(CodeCompareIDs.IgnoreWhitespacesCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.IgnoreWhitespacesCmdText, CodeCompareSR.IgnoreWhitespacesToolTip, 10005, Devart.Shell.CommandBehaviour.Default);
			
			commands.AddCommand(CodeCompareIDs.IgnoreCommentsCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.IgnoreCommentsCmdText, CodeCompareSR.IgnoreCommentsCmdToolTip, -1, Devart.Shell.CommandBehaviour.Default );
			
			commands.AddCommand(CodeCompareIDs.IgnoreLineBreaksCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.IgnoreLineBreaksCmdText, CodeCompareSR.IgnoreLineBreaksCmdToolTip, -1, Devart.Shell.CommandBehaviour.Default);
			
			commands.AddCommand(CodeCompareIDs.IgnoreCaseCmd, CommandGroups.GetFileCompareGroup(), CommandGroups.GetSubGroupName(), CodeCompareSR.IgnoreCaseCmdText, CodeCompareSR.IgnoreCaseCmdToolTip, -1, Devart.Shell.CommandBehaviour.Default);
			
			// These four IDs were already registered with the file compare group. Registering them
			// again with GetLayoutGroup and GetAltGroupName gives each ID a second command,
			// distinguished by group, so any bar control for them must pass the matching group.
			commands.AddCommand(CodeCompareIDs.ActivateFirstCmd, CommandGroups.GetLayoutGroup(), CommandGroups.GetAltGroupName(), CodeCompareSR.ActivateFirstCmdText, CodeCompareSR.ActivateFirstCmdToolTip, -1, Devart.Shell.CommandBehaviour.CheckButton);
			
			commands.AddCommand(CodeCompareIDs.ActivateSecondCmd, CommandGroups.GetLayoutGroup(), CommandGroups.GetAltGroupName(), CodeCompareSR.ActivateSecondCmdText, CodeCompareSR.ActivateSecondCmdToolTip, -1, Devart.Shell.CommandBehaviour.CheckButton);
			
			commands.AddCommand(CodeCompareIDs.ActivateFirstPathCmd, CommandGroups.GetLayoutGroup(), CommandGroups.GetAltGroupName(), CodeCompareSR.ActivateFirstPathCmdText, CodeCompareSR.ActivateFirstPathCmdToolTip, -1, Devart.Shell.CommandBehaviour.CheckButton);
			
			commands.AddCommand(CodeCompareIDs.ActivateSecondPathCmd, CommandGroups.GetLayoutGroup(), CommandGroups.GetAltGroupName(), CodeCompareSR.ActivateSecondPathCmdText, CodeCompareSR.ActivateSecondPathCmdToolTip, -1, Devart.Shell.CommandBehaviour.CheckButton);
			
			// Copy path, delete, open in explorer, rename and create folder are registered with
			// the layout group and alt group name. None of them is placed on a bar here.
			commands.AddCommand(CodeCompareIDs.CopyPathCmd, CommandGroups.GetLayoutGroup(), CommandGroups.GetAltGroupName(), CodeCompareSR.CopyPathCmdText, CodeCompareSR.CopyPathCmdToolTip, -1, Devart.Shell.CommandBehaviour.Default);
			
			commands.AddCommand(CodeCompareIDs.DeleteCmd, CommandGroups.GetLayoutGroup(), CommandGroups.GetAltGroupName(), CodeCompareSR.DeleteCmdText, CodeCompareSR.DeleteCmdToolTip, -1, Devart.Shell.CommandBehaviour.Default);
			
			commands.AddCommand(CodeCompareIDs.OpenInExplorerCmd, CommandGroups.GetLayoutGroup(), CommandGroups.GetAltGroupName(), CodeCompareSR.OpenInExplorerCmdText, CodeCompareSR.OpenInExplorerCmdToolTip, -1, Devart.Shell.CommandBehaviour.Default);
			
			// RefreshSelectedCmd is registered as CheckArrowButton and placed as a plain Button in
			// the folder compare menu at 130, after StartRefreshCmd at 110.
			commands.AddCommand(CodeCompareIDs.RefreshSelectedCmd, CommandGroups.GetLayoutGroup(), CommandGroups.GetAltGroupName(), CodeCompareSR.RefreshSelectedCmdText, CodeCompareSR.RefreshSelectedCmdToolTip, -1, Devart.Shell.CommandBehaviour.CheckArrowButton);
			
			commands.AddCommand(CodeCompareIDs.RenameCmd, CommandGroups.GetLayoutGroup(), CommandGroups.GetAltGroupName(), CodeCompareSR.RenameCmdText, CodeCompareSR.RenameCmdToolTip, -1, Devart.Shell.CommandBehaviour.Default);
			
			commands.AddCommand(CodeCompareIDs.CreateFolderCmd, CommandGroups.GetLayoutGroup(), CommandGroups.GetAltGroupName(), CodeCompareSR.CreateFolderCmdText, CodeCompareSR.CreateFolderCmdToolTip, -1, Devart.Shell.CommandBehaviour.Default);
			
			commands.AddCommand(CodeCompareIDs.ExpandAllCmd, CommandGroups.GetLayoutGroup(), CommandGroups.GetAltGroupName(), CodeCompareSR.ExpandAllCmdText, CodeCompareSR.ExpandAllCmdToolTip, -1, Devart.Shell.CommandBehaviour.Default);
			
			// CollapseAllCmd (10006) goes on the folder toolbar at 410 and in the folder compare
			// menu at 230, directly after ExpandAllCmd at 220.
			commands.AddCommand(CodeCompareIDs.CollapseAllCmd, CommandGroups.GetLayoutGroup(), CommandGroups.GetAltGroupName(), CodeCompareSR.CollapseAllCmdText, CodeCompareSR.CollapseAllCmdToolTip, 10006, Devart.Shell.CommandBehaviour.Default);
			
			// The group name switches back to GetBaseGroupName while the GUID stays the layout
			// group, so the group name does not follow the GUID. The copy commands reuse the
			// replace commands' numbers.
			commands.AddCommand(CodeCompareIDs.CopyToLeftCmd, CommandGroups.GetLayoutGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.CopyToLeftCmdText, CodeCompareSR.CopyToLeftCmdToolTip, 10029, Devart.Shell.CommandBehaviour.CheckButton);
			
			commands.AddCommand(CodeCompareIDs.CopyToRightCmd, CommandGroups.GetLayoutGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.CopyToRightCmdText, CodeCompareSR.CopyToRightCmdToolTip, 10028, Devart.Shell.CommandBehaviour.CheckButton);
			
			commands.AddCommand(CodeCompareIDs.CopyAllToLeftCmd, CommandGroups.GetLayoutGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.CopyAllToLeftCmdText, CodeCompareSR.CopyAllToLeftCmdToolTip, 10031, Devart.Shell.CommandBehaviour.CheckButton);
			
			commands.AddCommand(CodeCompareIDs.CopyAllToRightCmd, CommandGroups.GetLayoutGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.CopyAllToRightCmdText, CodeCompareSR.CopyAllToRightCmdToolTip, 10030, Devart.Shell.CommandBehaviour.CheckButton);
			
			// These FC navigation commands reuse NextChangeCmdText, PreviousChangeCmdText and
			// their tooltips, so both navigation pairs show the same strings.
			commands.AddCommand(CodeCompareIDs.FCNextChangeCmd, CommandGroups.GetLayoutGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.NextChangeCmdText, CodeCompareSR.NextChangeCmdToolTip, 10003, Devart.Shell.CommandBehaviour.CheckButton);
			
			commands.AddCommand(CodeCompareIDs.FCPreviousChangeCmd, CommandGroups.GetLayoutGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.PreviousChangeCmdText, CodeCompareSR.PreviousChangeCmdToolTip, 10004, Devart.Shell.CommandBehaviour.CheckButton);
			
			// Both hide-identical toggles open the folder changes menu, at 110 and 120.
			commands.AddCommand(CodeCompareIDs.HideIdenticalFilesCmd, CommandGroups.GetLayoutGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.HideIdenticalFilesCmdText, CodeCompareSR.HideIdenticalFilesCmdToolTip, -1, Devart.Shell.CommandBehaviour.CheckButton);
			
			commands.AddCommand(CodeCompareIDs.HideIdenticalFoldersCmd, CommandGroups.GetLayoutGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.HideIdenticalFoldersCmdText, CodeCompareSR.HideIdenticalFoldersCmdToolTip, -1, Devart.Shell.CommandBehaviour.CheckButton);
			
			// CopyToFolderCmd passes 10001 and is placed in the folder changes menu at 330, after
			// the two single copies.
			commands.AddCommand(CodeCompareIDs.CopyToFolderCmd, CommandGroups.GetLayoutGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.CopyToFolderCmdText, CodeCompareSR.CopyToFolderCmdToolTip, 10001, Devart.Shell.CommandBehaviour.CheckButton);
			
			// Size and date columns are CheckButton while the name column below is Default. The
			// column sub menu places name at 301, size at 310 and date at 320.
			commands.AddCommand(CodeCompareIDs.ShowSizeColumnCmd, CommandGroups.GetLayoutGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.ShowSizeColumnCmdText, CodeCompareSR.ShowSizeColumnCmdToolTip, -1, Devart.Shell.CommandBehaviour.CheckButton);
			
			commands.AddCommand(CodeCompareIDs.ShowDateColumnCmd, CommandGroups.GetLayoutGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.ShowDateColumnCmdText, CodeCompareSR.ShowDateColumnCmdToolTip, -1, Devart.Shell.CommandBehaviour.CheckButton);
			
			commands.AddCommand(CodeCompareIDs.ShowNameColumnCmd, CommandGroups.GetLayoutGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.ShowNameColumnCmdText, CodeCompareSR.ShowNameColumnCmdToolTip, -1, Devart.Shell.CommandBehaviour.Default);
			
			// The four selection commands fill the folder changes menu at 510–540. SelectAllCmd
			// after them reverts to the alt group name and is not placed on any bar here.
			commands.AddCommand(CodeCompareIDs.SelectAddedCmd, CommandGroups.GetLayoutGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.SelectAddedCmdText, CodeCompareSR.SelectAddedCmdToolTip, -1, Devart.Shell.CommandBehaviour.Default);
			
			commands.AddCommand(CodeCompareIDs.SelectRemovedCmd, CommandGroups.GetLayoutGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.SelectRemovedCmdText, CodeCompareSR.SelectRemovedCmdToolTip, -1, Devart.Shell.CommandBehaviour.Default);
			
			commands.AddCommand(CodeCompareIDs.SelectModifiedCmd, CommandGroups.GetLayoutGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.SelectModifiedCmdText, CodeCompareSR.SelectModifiedCmdToolTip, -1, Devart.Shell.CommandBehaviour.Default);
			
			commands.AddCommand(CodeCompareIDs.InvertSelectionCmd, CommandGroups.GetLayoutGroup(), CommandGroups.GetBaseGroupName(), CodeCompareSR.InvertSelectionCmdText, CodeCompareSR.InvertSelectionCmdToolTip, -1, Devart.Shell.CommandBehaviour.Default);
			
			commands.AddCommand(CodeCompareIDs.SelectAllCmd, CommandGroups.GetLayoutGroup(), CommandGroups.GetAltGroupName(), CodeCompareSR.SelectAllCmdText, CodeCompareSR.SelectAllCmdToolTip, -1, Devart.Shell.CommandBehaviour.Default);
			
			// The folder-opening commands reuse the file-opening numbers 10009 and 10010 and share
			// their File menu positions, 500 and 501, differing only by group and ID.
			commands.AddCommand(CodeCompareIDs.OpenFirstFolderCmd, CommandGroups.GetLayoutGroup(), CommandGroups.GetAltGroupName(), CodeCompareSR.OpenFirstFolderCmdText, CodeCompareSR.OpenFirstFolderCmdToolTip, 10009, Devart.Shell.CommandBehaviour.CheckArrowButton);
			
			commands.AddCommand(CodeCompareIDs.OpenSecondFolderCmd, CommandGroups.GetLayoutGroup(), CommandGroups.GetAltGroupName(), CodeCompareSR.OpenSecondFolderCmdText, CodeCompareSR.OpenSecondFolderCmdToolTip, 10010, Devart.Shell.CommandBehaviour.CheckArrowButton);
			#endregion

			#region Register UIContexts
			// Each call ties one group from CommandGroups to a GUID. These same three group
			// accessors are the keys the auto-visibility calls at the end use, so those calls come
			// after these registrations.
			uiContexts.RegisterUIContext(CommandGroups.GetActivationGroup(), CommandGroups.GetFirstGuid());
			uiContexts.RegisterUIContext(CommandGroups.GetViewGroup(), CommandGroups.GetSecondGuid());
			uiContexts.RegisterUIContext(CommandGroups.GetRefreshGroup(), CommandGroups.GetThirdGuid());
			#endregion


			#region Add Toolbars


			// AddCommandBar takes the bar type, bar ID, display name, parent bar (null for
			// toolbars), a number, a Boolean, a command ID and group (null here), and a GUID
			// (Guid.Empty throughout). The five toolbars take 10 through 50, and only the standard
			// one passes true.
			commandBars.AddCommandBar(CommandBarType.Toolbar, CodeCompareIDs.StandardMenubar, CodeCompareSR.ToolbarStandard, null, 10, true, null, null, Guid.Empty);
			commandBars.AddCommandBar(CommandBarType.Toolbar, CodeCompareIDs.CodeCompareToolbar, CodeCompareSR.ToolbarCodeCompare, null, 20, false, null, null, Guid.Empty);
			commandBars.AddCommandBar(CommandBarType.Toolbar, CodeCompareIDs.FolderCompareToolbar, CodeCompareSR.ToolbarFolderCompare, null, 30, false, null, null, Guid.Empty);
			commandBars.AddCommandBar(CommandBarType.Toolbar, CodeCompareIDs.LayoutToolbar, CodeCompareSR.ToolbarLayout, null, 40, false, null, null, Guid.Empty);
			commandBars.AddCommandBar(CommandBarType.Toolbar, CodeCompareIDs.ThreeWayFileCompareToolbar, CodeCompareSR.ToolbarCodeMerge, null, 50, false, null, null, Guid.Empty);
			#endregion

			#region Add SubBars

			// Top-level menus hang off StandardIDs.MenuBarID. The file and folder compare menus
			// share one display name and 550, and the two changes menus share another name and
			// 560. The visibility calls later tie the plain ones to the activation group and the
			// FC ones to the view group.
			commandBars.AddCommandBar(CommandBarType.SubBar, CodeCompareIDs.CompareBarID, CodeCompareSR.CompareBar_DisplayName, StandardIDs.MenuBarID, 550, false, null, null, Guid.Empty);
			commandBars.AddCommandBar(CommandBarType.SubBar, CodeCompareIDs.FCCompareBarID, CodeCompareSR.CompareBar_DisplayName, StandardIDs.MenuBarID, 550, false, null, null, Guid.Empty);
			commandBars.AddCommandBar(CommandBarType.SubBar, CodeCompareIDs.ChangesBarID, CodeCompareSR.ChangesBar_DisplayName, StandardIDs.MenuBarID, 560, false, null, null, Guid.Empty);
			commandBars.AddCommandBar(CommandBarType.SubBar, CodeCompareIDs.FCChangesBarID, CodeCompareSR.ChangesBar_DisplayName, StandardIDs.MenuBarID, 560, false, null, null, Guid.Empty);
			commandBars.AddCommandBar(CommandBarType.SubBar, CodeCompareIDs.LayoutBarID, CodeCompareSR.MenuLayout_DisplayName, StandardIDs.MenuBarID, 565, false, null, null, Guid.Empty);
			// These four sub menus name bars created just above as their parents, so they must
			// stay after those calls. The languages and compare-text sub menus go under the file
			// compare menu at 500 and 620, columns under the folder compare menu at 300, and
			// synchronize under the folder changes menu at 340. All four pass true where the
			// top-level menus pass false.
			commandBars.AddCommandBar(CommandBarType.SubBar, CodeCompareIDs.LanguagesBarID, CodeCompareSR.SubMenuLanguageBar_DisplayName, CodeCompareIDs.CompareBarID, 500, true, null, null, Guid.Empty);
			commandBars.AddCommandBar(CommandBarType.SubBar, CodeCompareIDs.CompareTextBarID, CodeCompareSR.SubMenuCompareTextBar_DisplayName, CodeCompareIDs.CompareBarID, 620, true, null, null, Guid.Empty);
			commandBars.AddCommandBar(CommandBarType.SubBar, CodeCompareIDs.LayoutColumnSubBarID, CodeCompareSR.SubMenuColumnsBar_DisplayName, CodeCompareIDs.FCCompareBarID, 300, true, null, null, Guid.Empty);
			commandBars.AddCommandBar(CommandBarType.SubBar, CodeCompareIDs.SubMenuSynchronizeBar, CodeCompareSR.SubMenuSynchronizeBar_DisplayName, CodeCompareIDs.FCChangesBarID, 340, true, null, null, Guid.Empty);
			#endregion

			#region Add PopupMenus
			// The only AddCommandBar that passes a command ID and group: the popup has no display
			// name or parent, and it carries AcceptResultCmd with the merge group. It is created
			// before the split button and the four buttons that refer to it below.
			commandBars.AddCommandBar(CommandBarType.PopupMenu, CodeCompareIDs.ToolbarMergeFillModePopupMenu, null, null, 0, true, CodeCompareIDs.AcceptResultCmd, CommandGroups.GetMergeGroup(), Guid.Empty);
			#endregion

			#region Add BarControls

			// AddBarControl passes the control type, command ID, group GUID, target bar, a number,
			// and optionally CommandBarItemFlags and a popup menu ID. The ID and group together
			// must match a registration above.
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.NewFileCompareCmd, CommandGroups.GetTextCompareGroup(), CodeCompareIDs.StandardMenubar, 10, CommandBarItemFlags.BeginGroup);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.NewFolderCompareCmd, CommandGroups.GetTextCompareGroup(), CodeCompareIDs.StandardMenubar, 110);
			// This control and the two split buttons after it use
			// CodeCompareIDs.UnknownContextGuid instead of a CommandGroups group. The AddCommand
			// calls above do not register their command IDs.
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.OpenFileCompareCommand, CodeCompareIDs.UnknownContextGuid, CodeCompareIDs.StandardMenubar, 120);
			// Both split buttons name popup IDs from CodeCompareIDs that are not among the bars
			// created in the popup section of this method.
			commandBars.AddBarControl(CommandBarControlType.SplitButton, CodeCompareIDs.AddToFolderCompareCmd, CodeCompareIDs.UnknownContextGuid, CodeCompareIDs.StandardMenubar, 210, CodeCompareIDs.AddToFolderComparePopupMenu);
			commandBars.AddBarControl(CommandBarControlType.SplitButton, CodeCompareIDs.AddToFileCompareCmd, CodeCompareIDs.UnknownContextGuid, CodeCompareIDs.StandardMenubar, 220, CodeCompareIDs.AddToFileComparePopupMenu);
			// This split button opens the popup built above. It passes BeginGroup and a position
			// of 110 on the three-way toolbar, after the show-base button at 1.
			commandBars.AddBarControl(CommandBarControlType.SplitButton, CodeCompareIDs.AcceptResultCmd, CommandGroups.GetMergeGroup(), CodeCompareIDs.ThreeWayFileCompareToolbar, 110, CommandBarItemFlags.BeginGroup, CodeCompareIDs.ToolbarMergeFillModePopupMenu);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.StartRefreshCmd, CommandGroups.GetTextCompareGroup(), CodeCompareIDs.StandardMenubar, 310, CommandBarItemFlags.BeginGroup);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.SwapLeftRightCmd, CommandGroups.GetTextCompareGroup(), CodeCompareIDs.StandardMenubar, 410);
			// Another UnknownContextGuid entry, placed last on the standard toolbar at 420, right
			// after swap left/right at 410.
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.StandardToolbarCommand, CodeCompareIDs.UnknownContextGuid, CodeCompareIDs.StandardMenubar, 420);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.SmartCollapseCmd, CommandGroups.GetTextCompareGroup(), CodeCompareIDs.CodeCompareToolbar, 10);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.IgnoreWhitespacesCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.CodeCompareToolbar, 20);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.NextChangeCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.CodeCompareToolbar, 110);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.PreviousChangeCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.CodeCompareToolbar, 120);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.ReplaceToRightCmd, CommandGroups.GetTextCompareGroup(), CodeCompareIDs.CodeCompareToolbar, 310);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.ReplaceToLeftCmd, CommandGroups.GetTextCompareGroup(), CodeCompareIDs.CodeCompareToolbar, 320);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.ReplaceAllToRightCmd, CommandGroups.GetTextCompareGroup(), CodeCompareIDs.CodeCompareToolbar, 410);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.ReplaceAllToLeftCmd, CommandGroups.GetTextCompareGroup(), CodeCompareIDs.CodeCompareToolbar, 420);
			// The language selector uses AddBarComboBox, which takes 80 and true where the other
			// calls take flags. It sits at 510 on the compare toolbar, between replace-all-to-left
			// at 420 and structure comparison at 520.
			commandBars.AddBarComboBox(CommandBarControlType.ComboBox, CodeCompareIDs.ChooseLanguageCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.CodeCompareToolbar, 510, 80, true);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.StructureComparisonCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.CodeCompareToolbar, 520);
			// Folder toolbar numbers run 110, 120, 210, 230, 310, 320, 410. Copy-to-right precedes
			// copy-to-left, leaving 220 unused.
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.FCNextChangeCmd, CommandGroups.GetLayoutGroup(), CodeCompareIDs.FolderCompareToolbar, 110);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.FCPreviousChangeCmd, CommandGroups.GetLayoutGroup(), CodeCompareIDs.FolderCompareToolbar, 120);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.CopyToRightCmd, CommandGroups.GetLayoutGroup(), CodeCompareIDs.FolderCompareToolbar, 210);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.CopyToLeftCmd, CommandGroups.GetLayoutGroup(), CodeCompareIDs.FolderCompareToolbar, 230);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.CopyAllToRightCmd, CommandGroups.GetLayoutGroup(), CodeCompareIDs.FolderCompareToolbar, 310);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.CopyAllToLeftCmd, CommandGroups.GetLayoutGroup(), CodeCompareIDs.FolderCompareToolbar, 320);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.CollapseAllCmd, CommandGroups.GetLayoutGroup(), CodeCompareIDs.FolderCompareToolbar, 410);
			// The layout toolbar gets the five view modes at 10–50 and horizontal layout at 120,
			// all under the file compare group.
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.LeftRightViewModeCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.LayoutToolbar, 10);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.CenterRightViewModeCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.LayoutToolbar, 20);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.LeftCenterViewModeCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.LayoutToolbar, 30);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.LeftCenterRightViewModeCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.LayoutToolbar, 40);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.LeftRightBottomViewModeCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.LayoutToolbar, 50);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.HorizontalLayoutCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.LayoutToolbar, 120);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.ShowBaseFileCmd, CommandGroups.GetMergeGroup(), CodeCompareIDs.ThreeWayFileCompareToolbar, 1);
			// Each of the four accept commands enters the popup with BeginGroup, at 10–40.
			// AcceptResultCmd is both the popup's owner and its first item.
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.AcceptResultCmd, CommandGroups.GetMergeGroup(), CodeCompareIDs.ToolbarMergeFillModePopupMenu, 10, CommandBarItemFlags.BeginGroup);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.AcceptTheirsCmd, CommandGroups.GetMergeGroup(), CodeCompareIDs.ToolbarMergeFillModePopupMenu, 20, CommandBarItemFlags.BeginGroup);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.AcceptMineCmd, CommandGroups.GetMergeGroup(), CodeCompareIDs.ToolbarMergeFillModePopupMenu, 30, CommandBarItemFlags.BeginGroup);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.AcceptBaseCmd, CommandGroups.GetMergeGroup(), CodeCompareIDs.ToolbarMergeFillModePopupMenu, 40, CommandBarItemFlags.BeginGroup);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.NextConflictCmd, CommandGroups.GetMergeGroup(), CodeCompareIDs.ThreeWayFileCompareToolbar, 210);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.PreviousConflictCmd, CommandGroups.GetMergeGroup(), CodeCompareIDs.ThreeWayFileCompareToolbar, 220);
			// File menu entries start at 410. The numbers 500 and 501 are each used twice in this
			// menu: once for a file-opening command and once for a folder-opening command, under
			// different groups.
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.NewFileCompareCmd, CommandGroups.GetTextCompareGroup(), CodeCompareIDs.FileMenuBarID, 410);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.CreateFromExistingCmd, CommandGroups.GetTextCompareGroup(), CodeCompareIDs.FileMenuBarID, 420);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.NewFolderCompareCmd, CommandGroups.GetTextCompareGroup(), CodeCompareIDs.FileMenuBarID, 430);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.OpenFirstFileCmd, CommandGroups.GetTextCompareGroup(), CodeCompareIDs.FileMenuBarID, 500);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.OpenSecondFileCmd, CommandGroups.GetTextCompareGroup(), CodeCompareIDs.FileMenuBarID, 501);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.OpenThirdFileCmd, CommandGroups.GetTextCompareGroup(), CodeCompareIDs.FileMenuBarID, 502);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.OpenFirstFolderCmd, CommandGroups.GetLayoutGroup(), CodeCompareIDs.FileMenuBarID, 500);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.OpenSecondFolderCmd, CommandGroups.GetLayoutGroup(), CodeCompareIDs.FileMenuBarID, 501);
			// The Helps bar gets two UnknownContextGuid entries at 3020 and 3030, then GoProCmd
			// with BeginGroup at 3040.
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.HelpsCommand, CodeCompareIDs.UnknownContextGuid, CodeCompareIDs.Helps, 3020);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.RepairLicense, CodeCompareIDs.UnknownContextGuid, CodeCompareIDs.Helps, 3030);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.GoProCmd, CommandGroups.GetTextCompareGroup(), CodeCompareIDs.Helps, 3040, CommandBarItemFlags.BeginGroup);
			// The first three View menu entries use ViewMenuContextGuid. The structure navigator
			// follows at 530 under the text compare group, and ViewMenuLastCmd closes the menu at
			// 550 with UnknownContextGuid.
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.ViewMenuFirstCmd, CodeCompareIDs.ViewMenuContextGuid, CodeCompareIDs.ViewMenuBarID, 410);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.ViewMenuSecondCmd, CodeCompareIDs.ViewMenuContextGuid, CodeCompareIDs.ViewMenuBarID, 420);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.ViewMenuThirdCmd, CodeCompareIDs.ViewMenuContextGuid, CodeCompareIDs.ViewMenuBarID, 430);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.ViewStructureNavigatorCmd, CommandGroups.GetTextCompareGroup(), CodeCompareIDs.ViewMenuBarID, 530);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.ViewMenuLastCmd, CodeCompareIDs.UnknownContextGuid, CodeCompareIDs.ViewMenuBarID, 550);
			// The file compare menu gets refresh at 10, the ignore options and similar-lines
			// detection at 410–450, and structure comparison at 510. Its sub menus sit at 500 and
			// 620, so their numbers interleave with those of the controls.
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.StartRefreshCmd, CommandGroups.GetTextCompareGroup(), CodeCompareIDs.CompareBarID, 10);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.IgnoreWhitespacesCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.CompareBarID, 410);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.IgnoreCommentsCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.CompareBarID, 420);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.IgnoreLineBreaksCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.CompareBarID, 430);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.IgnoreCaseCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.CompareBarID, 440);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.SimilarLinesDetectionCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.CompareBarID, 450);
			// Language commands go into the languages sub menu at 310–321, one number apart, in
			// registration order.
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.ChooseCSharpLanguageCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.LanguagesBarID, 310);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.ChooseCppCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.LanguagesBarID, 311);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.ChooseCSSCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.LanguagesBarID, 312);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.ChooseHTMLCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.LanguagesBarID, 313);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.ChooseJavaCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.LanguagesBarID, 314);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.ChooseJavaScriptCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.LanguagesBarID, 315);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.ChoosePascalCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.LanguagesBarID, 316);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.ChoosePHPCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.LanguagesBarID, 317);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.ChooseSQLCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.LanguagesBarID, 318);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.ChooseTextCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.LanguagesBarID, 319);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.ChooseVisualBasicCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.LanguagesBarID, 320);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.ChooseXMLCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.LanguagesBarID, 321);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.StructureComparisonCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.CompareBarID, 510);
			// These three buttons fill the compare-text sub menu. Their first number, 620, equals
			// that sub menu's own number in its parent menu.
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.SymbolComparisonByLinesCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.CompareTextBarID, 620);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.SymbolComparisonBySymbolsCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.CompareTextBarID, 630);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.SymbolComparisonByWordsCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.CompareTextBarID, 640);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.SynchronizeScrollbarsCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.CompareBarID, 650);
			// The folder compare menu mixes groups: refresh and swap come from the text compare
			// group, while refresh-selected, expand and collapse come from the layout group.
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.StartRefreshCmd, CommandGroups.GetTextCompareGroup(), CodeCompareIDs.FCCompareBarID, 110);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.RefreshSelectedCmd, CommandGroups.GetLayoutGroup(), CodeCompareIDs.FCCompareBarID, 130);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.SwapLeftRightCmd, CommandGroups.GetTextCompareGroup(), CodeCompareIDs.FCCompareBarID, 210);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.ExpandAllCmd, CommandGroups.GetLayoutGroup(), CodeCompareIDs.FCCompareBarID, 220);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.CollapseAllCmd, CommandGroups.GetLayoutGroup(), CodeCompareIDs.FCCompareBarID, 230);
			// The column toggles fill the column sub menu that hangs under the folder compare menu
			// at 300.
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.ShowNameColumnCmd, CommandGroups.GetLayoutGroup(), CodeCompareIDs.LayoutColumnSubBarID, 301);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.ShowSizeColumnCmd, CommandGroups.GetLayoutGroup(), CodeCompareIDs.LayoutColumnSubBarID, 310);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.ShowDateColumnCmd, CommandGroups.GetLayoutGroup(), CodeCompareIDs.LayoutColumnSubBarID, 320);
			// The changes menu holds focus cycling at 10, the accept set at 110–140, conflict
			// navigation at 200/210, smart collapse at 310, change navigation at 410/420, and the
			// replace commands at 610–720.
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.CycleInputFocusByTabCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.ChangesBarID, 10);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.AcceptResultCmd, CommandGroups.GetMergeGroup(), CodeCompareIDs.ChangesBarID, 110);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.AcceptTheirsCmd, CommandGroups.GetMergeGroup(), CodeCompareIDs.ChangesBarID, 120);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.AcceptMineCmd, CommandGroups.GetMergeGroup(), CodeCompareIDs.ChangesBarID, 130);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.AcceptBaseCmd, CommandGroups.GetMergeGroup(), CodeCompareIDs.ChangesBarID, 140);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.NextConflictCmd, CommandGroups.GetMergeGroup(), CodeCompareIDs.ChangesBarID, 200);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.PreviousConflictCmd, CommandGroups.GetMergeGroup(), CodeCompareIDs.ChangesBarID, 210);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.SmartCollapseCmd, CommandGroups.GetTextCompareGroup(), CodeCompareIDs.ChangesBarID, 310);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.NextChangeCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.ChangesBarID, 410);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.PreviousChangeCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.ChangesBarID, 420);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.ReplaceToRightCmd, CommandGroups.GetTextCompareGroup(), CodeCompareIDs.ChangesBarID, 610);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.ReplaceToLeftCmd, CommandGroups.GetTextCompareGroup(), CodeCompareIDs.ChangesBarID, 620);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.ReplaceAllToRightCmd, CommandGroups.GetTextCompareGroup(), CodeCompareIDs.ChangesBarID, 710);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.ReplaceAllToLeftCmd, CommandGroups.GetTextCompareGroup(), CodeCompareIDs.ChangesBarID, 720);
			// The folder changes menu holds the hide toggles, FC navigation, single copies and
			// copy-to-folder, and the selection commands. Copy-all goes into its synchronize sub
			// menu instead.
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.HideIdenticalFilesCmd, CommandGroups.GetLayoutGroup(), CodeCompareIDs.FCChangesBarID, 110);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.HideIdenticalFoldersCmd, CommandGroups.GetLayoutGroup(), CodeCompareIDs.FCChangesBarID, 120);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.FCNextChangeCmd, CommandGroups.GetLayoutGroup(), CodeCompareIDs.FCChangesBarID, 210);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.FCPreviousChangeCmd, CommandGroups.GetLayoutGroup(), CodeCompareIDs.FCChangesBarID, 220);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.CopyToRightCmd, CommandGroups.GetLayoutGroup(), CodeCompareIDs.FCChangesBarID, 310);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.CopyToLeftCmd, CommandGroups.GetLayoutGroup(), CodeCompareIDs.FCChangesBarID, 320);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.CopyToFolderCmd, CommandGroups.GetLayoutGroup(), CodeCompareIDs.FCChangesBarID, 330);
			// Copy-all commands go into the synchronize sub menu at 410 and 420, while that sub
			// menu itself sits at 340 in the folder changes menu.
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.CopyAllToRightCmd, CommandGroups.GetLayoutGroup(), CodeCompareIDs.SubMenuSynchronizeBar, 410);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.CopyAllToLeftCmd, CommandGroups.GetLayoutGroup(), CodeCompareIDs.SubMenuSynchronizeBar, 420);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.SelectAddedCmd, CommandGroups.GetLayoutGroup(), CodeCompareIDs.FCChangesBarID, 510);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.SelectRemovedCmd, CommandGroups.GetLayoutGroup(), CodeCompareIDs.FCChangesBarID, 520);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.SelectModifiedCmd, CommandGroups.GetLayoutGroup(), CodeCompareIDs.FCChangesBarID, 530);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.InvertSelectionCmd, CommandGroups.GetLayoutGroup(), CodeCompareIDs.FCChangesBarID, 540);
			// The layout menu starts with show-base at 10, then the three swaps at 110–130, the
			// view modes at 210–250 and horizontal layout at 320. The merge, text and file compare
			// groups are mixed on one bar.
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.ShowBaseFileCmd, CommandGroups.GetMergeGroup(), CodeCompareIDs.LayoutBarID, 10);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.SwapLeftRightCmd, CommandGroups.GetTextCompareGroup(), CodeCompareIDs.LayoutBarID, 110);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.SwapLeftCenterCmd, CommandGroups.GetTextCompareGroup(), CodeCompareIDs.LayoutBarID, 120);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.SwapRightCenterCmd, CommandGroups.GetTextCompareGroup(), CodeCompareIDs.LayoutBarID, 130);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.LeftRightViewModeCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.LayoutBarID, 210);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.CenterRightViewModeCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.LayoutBarID, 220);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.LeftCenterViewModeCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.LayoutBarID, 230);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.LeftCenterRightViewModeCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.LayoutBarID, 240);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.LeftRightBottomViewModeCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.LayoutBarID, 250);
			commandBars.AddBarControl(CommandBarControlType.Button, CodeCompareIDs.HorizontalLayoutCmd, CommandGroups.GetFileCompareGroup(), CodeCompareIDs.LayoutBarID, 320);
			#endregion

			// Each bar here is tied to one registered context group. The file compare menu,
			// compare toolbar, layout toolbar, changes menu and layout menu follow the activation
			// group. The folder compare menu, folder toolbar and folder changes menu follow the
			// view group. The standard toolbar and the four nested sub menus get no call here.
			uiContexts.SetCommandBarAutoVisibility(CodeCompareIDs.CompareBarID, CommandGroups.GetActivationGroup());
			uiContexts.SetCommandBarAutoVisibility(CodeCompareIDs.FCCompareBarID, CommandGroups.GetViewGroup());
			uiContexts.SetCommandBarAutoVisibility(CodeCompareIDs.FolderCompareToolbar, CommandGroups.GetViewGroup());
			uiContexts.SetCommandBarAutoVisibility(CodeCompareIDs.FCChangesBarID, CommandGroups.GetViewGroup());
			uiContexts.SetCommandBarAutoVisibility(CodeCompareIDs.CodeCompareToolbar, CommandGroups.GetActivationGroup());
			uiContexts.SetCommandBarAutoVisibility(CodeCompareIDs.LayoutToolbar, CommandGroups.GetActivationGroup());
			uiContexts.SetCommandBarAutoVisibility(CodeCompareIDs.ChangesBarID, CommandGroups.GetActivationGroup());
			uiContexts.SetCommandBarAutoVisibility(CodeCompareIDs.LayoutBarID, CommandGroups.GetActivationGroup());
			// The only tool-window visibility call: the module identified by
			// StudioGuids.StudioModuleGuid follows the same activation group as the file-compare
			// bars.
			uiContexts.SetToolWindowAutoVisibility(StudioGuids.StudioModuleGuid, CommandGroups.GetActivationGroup());
			// The refresh group is used only here and at its registration, and it governs the
			// three-way toolbar alone.
			uiContexts.SetCommandBarAutoVisibility(CodeCompareIDs.ThreeWayFileCompareToolbar, CommandGroups.GetRefreshGroup());
		}
	}
}
