/*
 * Command service for folder comparison views. It maps two groups of commands to their action
 * types: comparison commands from the tool's main command set (swap, activation, copy and merge)
 * and the folder compare command set's own commands. Anything unmapped, or whose action the action
 * service lacks, is forwarded to the parent service given to the constructor.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Editor;
using Devart.Common;
using Devart.Shell.TextCompare;
using Devart.Shell.Utils;
using Devart.Shell.Compare;
using Devart.FolderCompare;

namespace Devart.CodeCompare.Vs
{
    internal class VsFolderCompareCommandService : VsCommandService
    {
        /// <summary>
        /// The parent receives every command this service cannot serve, so a view gets these
        /// mappings plus those of the whole parent chain.
        /// </summary>
        public VsFolderCompareCommandService(VsCommandService parentCommandService)
            : base(parentCommandService)
        {
        }

        protected override void InitializeLinks()
        {
            // Each service keeps its own maps, so a command mapped here is answered here first and
            // reaches the parent only if its action is not in the action service.
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x112, typeof(SwapAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x130, typeof(ActivateFirstAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x131, typeof(ActivateSecondAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x133, typeof(ActivateFirstPathAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x134, typeof(ActivateSecondPathAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x164, typeof(CopyToLeftAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x165, typeof(CopyToRightAction));
            // 358 is 0x166, which continues the run from 0x164 to 0x167.
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 358, typeof(MergeAllToLeftAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x167, typeof(MergeAllToRightAction));

            // This set reuses IDs that also appear in the main set (0x112 and 0x130 are in both),
            // which works because every key pairs the ID with its set's GUID; within one set each
            // ID must be unique or RegisterLink throws.
            RegisterLink(GuidList.GuidFolderCompareCmdSet, 0x100, typeof(CompareAction));
            RegisterLink(GuidList.GuidFolderCompareCmdSet, 0x101, typeof(CopyPathAction));
            RegisterLink(GuidList.GuidFolderCompareCmdSet, 0x111, typeof(CreateFolderAction));
            RegisterLink(GuidList.GuidFolderCompareCmdSet, 0x102, typeof(DeleteAction));
            RegisterLink(GuidList.GuidFolderCompareCmdSet, 0x107, typeof(OpenInExplorerAction));
            RegisterLink(GuidList.GuidFolderCompareCmdSet, 0x109, typeof(RefreshSelectedAction));
            RegisterLink(GuidList.GuidFolderCompareCmdSet, 0x108, typeof(RefreshAction));
            RegisterLink(GuidList.GuidFolderCompareCmdSet, 0x110, typeof(RenameAction));
            RegisterLink(GuidList.GuidFolderCompareCmdSet, 0x113, typeof(ExpandAllAction));
            RegisterLink(GuidList.GuidFolderCompareCmdSet, 0x112, typeof(CollapseAllAction));
            RegisterLink(GuidList.GuidFolderCompareCmdSet, 0x103, typeof(ShowDateColumnAction));
            // 260 is 0x104, which lies between 0x103 and 0x105.
            RegisterLink(GuidList.GuidFolderCompareCmdSet, 260, typeof(ShowSizeColumnAction));
            RegisterLink(GuidList.GuidFolderCompareCmdSet, 0x105, typeof(ShowNameColumnAction));
            RegisterLink(GuidList.GuidFolderCompareCmdSet, 0x119, typeof(HideIdenticalFilesAction));
            RegisterLink(GuidList.GuidFolderCompareCmdSet, 0x120, typeof(HideEmptyFoldersAction));
            RegisterLink(GuidList.GuidFolderCompareCmdSet, 0x121, typeof(Devart.FolderCompare.NavigateToNextAction));
            // 290 is 0x122, which follows 0x121.
            RegisterLink(GuidList.GuidFolderCompareCmdSet, 290, typeof(Devart.FolderCompare.NavigateToPreviousAction));
            RegisterLink(GuidList.GuidFolderCompareCmdSet, 0x123, typeof(CopyToFolderAction));
            RegisterLink(GuidList.GuidFolderCompareCmdSet, 0x124, typeof(SelectAddedAction));
            RegisterLink(GuidList.GuidFolderCompareCmdSet, 0x125, typeof(SelectRemovedAction));
            RegisterLink(GuidList.GuidFolderCompareCmdSet, 0x126, typeof(SelectModifiedAction));
            RegisterLink(GuidList.GuidFolderCompareCmdSet, 0x127, typeof(InvertSelectionAction));
            RegisterLink(GuidList.GuidFolderCompareCmdSet, 0x128, typeof(SelectAllAction));
            RegisterLink(GuidList.GuidFolderCompareCmdSet, 0x129, typeof(OpenFirstFolderAction));
            RegisterLink(GuidList.GuidFolderCompareCmdSet, 0x130, typeof(OpenSecondFolderAction));
        }
    }
}
