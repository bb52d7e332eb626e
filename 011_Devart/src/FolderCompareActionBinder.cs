/*
 * Maps command IDs from two command sets to the folder comparison action types. When registration
 * runs, each BindAction call pairs a command set GUID and a numeric ID with the action type to run
 * for it.
 */
using Devart.CodeCompare.Vs;
using Devart.FolderCompare;
using Devart.Shell.Interfaces;

internal sealed class FolderCompareActionBinder : ActionDispatcher
{
	#region Constructors

	/// <summary>
	/// The parent dispatcher is handed to the base class; this class keeps no state of its own.
	/// </summary>
	public FolderCompareActionBinder(ActionDispatcher dispatcher) : base(dispatcher) {
	}

	#endregion Constructors

	#region Methods

	/// <override/>
	protected override void RegisterActions() {
		// Commands in the main set cover swapping sides, activating either pane or path field,
		// copying one item, and merging everything to one side.
		BindAction(CommandGuids.MainCommandSetGuid, 274, typeof(SwapAction));
		BindAction(CommandGuids.MainCommandSetGuid, 304, typeof(ActivateFirstAction));
		BindAction(CommandGuids.MainCommandSetGuid, 305, typeof(ActivateSecondAction));
		BindAction(CommandGuids.MainCommandSetGuid, 307, typeof(ActivateFirstPathAction));
		BindAction(CommandGuids.MainCommandSetGuid, 308, typeof(ActivateSecondPathAction));
		BindAction(CommandGuids.MainCommandSetGuid, 356, typeof(CopyToLeftAction));
		BindAction(CommandGuids.MainCommandSetGuid, 357, typeof(CopyToRightAction));
		BindAction(CommandGuids.MainCommandSetGuid, 358, typeof(MergeAllToLeftAction));
		BindAction(CommandGuids.MainCommandSetGuid, 359, typeof(MergeAllToRightAction));

		// Commands in the selection set act on the tree and its items. The numbers 274 and 304
		// also appear in the main set above, where they are bound to SwapAction and
		// ActivateFirstAction. Here they are bound to CollapseAllAction and
		// OpenSecondFolderAction, so each binding depends on its command set GUID as well as its
		// number.
		BindAction(CommandGuids.SelectionCommandSetGuid, 256, typeof(CompareAction));
		BindAction(CommandGuids.SelectionCommandSetGuid, 257, typeof(CopyPathAction));
		BindAction(CommandGuids.SelectionCommandSetGuid, 273, typeof(CreateFolderAction));
		BindAction(CommandGuids.SelectionCommandSetGuid, 258, typeof(DeleteAction));
		BindAction(CommandGuids.SelectionCommandSetGuid, 263, typeof(OpenInExplorerAction));
		BindAction(CommandGuids.SelectionCommandSetGuid, 265, typeof(RefreshSelectedAction));
		BindAction(CommandGuids.SelectionCommandSetGuid, 264, typeof(RefreshAction));
		BindAction(CommandGuids.SelectionCommandSetGuid, 272, typeof(RenameAction));
		BindAction(CommandGuids.SelectionCommandSetGuid, 275, typeof(ExpandAllAction));
		BindAction(CommandGuids.SelectionCommandSetGuid, 274, typeof(CollapseAllAction));
		BindAction(CommandGuids.SelectionCommandSetGuid, 259, typeof(ShowDateColumnAction));
		BindAction(CommandGuids.SelectionCommandSetGuid, 260, typeof(ShowSizeColumnAction));
		BindAction(CommandGuids.SelectionCommandSetGuid, 261, typeof(ShowNameColumnAction));
		BindAction(CommandGuids.SelectionCommandSetGuid, 281, typeof(HideIdenticalFilesAction));
		BindAction(CommandGuids.SelectionCommandSetGuid, 288, typeof(HideEmptyFoldersAction));
		BindAction(CommandGuids.SelectionCommandSetGuid, 289, typeof(NavigateToNextAction));
		BindAction(CommandGuids.SelectionCommandSetGuid, 290, typeof(NavigateToPreviousAction));
		BindAction(CommandGuids.SelectionCommandSetGuid, 291, typeof(CopyToFolderAction));
		BindAction(CommandGuids.SelectionCommandSetGuid, 292, typeof(SelectAddedAction));
		BindAction(CommandGuids.SelectionCommandSetGuid, 293, typeof(SelectRemovedAction));
		BindAction(CommandGuids.SelectionCommandSetGuid, 294, typeof(SelectModifiedAction));
		BindAction(CommandGuids.SelectionCommandSetGuid, 295, typeof(InvertSelectionAction));
		BindAction(CommandGuids.SelectionCommandSetGuid, 296, typeof(SelectAllAction));
		BindAction(CommandGuids.SelectionCommandSetGuid, 297, typeof(OpenFirstFolderAction));
		BindAction(CommandGuids.SelectionCommandSetGuid, 304, typeof(OpenSecondFolderAction));
	}

	#endregion Methods
}
