/*
 * Root of the command service chain, built with no parent: it maps the shell's standard Exit
 * command and the tool's own command set IDs to action types. Exit gets a custom operation through
 * which the package can take over closing while Alt is held.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.Shell.Utils;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Devart.Common.IoC;
using Devart.FileCompare;
using Devart.FolderCompare;
using Devart.CodeCompare.Utils.Vs;
using Devart.CodeCompare;

namespace Devart.CodeCompare.Vs
{
    internal class VsCommonCommandSerivce : VsCommandService
    {
        /// <summary>
        /// Read by ExitVisualStudioCustomOperation through the service it is given; it is still
        /// null while InitializeLinks runs from the base constructor.
        /// </summary>
        private readonly VsCodeComparePackage codeComparePackage;

        public VsCommonCommandSerivce(VsCodeComparePackage codeComparePackage)
            : base(null)
        {
            this.codeComparePackage = codeComparePackage;
        }

        protected override void InitializeLinks()
        {
            // The GUID of the VSStd97CmdID enum type identifies the standard command group that
            // Exit belongs to.
            RegisterLink(typeof(VSConstants.VSStd97CmdID).GUID, (int)VSConstants.VSStd97CmdID.Exit, typeof(ExitVisualStudioCustomOperation));
            // Some actions answer two IDs (file compare 0x100 and 0x104, from-existing 0x101 and
            // 0x106, folder compare 0x103 and 0x105); GetCommandByActionType reports the first one
            // registered, for example 0x100.
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x100, typeof(VsCreateFileCompareAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x104, typeof(VsCreateFileCompareAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x101, typeof(VsCreateFromExistingAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x102, typeof(VsCreateFromThisDocumentAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x103, typeof(VsCreateFolderCompareAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x105, typeof(VsCreateFolderCompareAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x106, typeof(VsCreateFromExistingAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x122, typeof(VsAboutAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x123, typeof(FeedbackAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x126, typeof(VSRegisterProductAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x125, typeof(GoProAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x121, typeof(VsHelpAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x124, typeof(VsCheckForUpdatesAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x120, typeof(VsOptionsAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x111, typeof(VsShowDiffExplorerAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x150, typeof(SNHideIdenticalMembersAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x151, typeof(SNSortByTypeAndAlphabeticalAction));
        }

        #region ExitVisualStudioCustomOperation
        /// <summary>
        /// Exit is consumed only when Alt is held and ProcessAppClosing returns true; otherwise it
        /// answers not supported and, with no parent to try, leaves the command to other command
        /// targets.
        /// </summary>
        private class ExitVisualStudioCustomOperation : ICustomOperation
        {
            public int Execute(VsCommandService cmdSrv, IActionService actionService, VsCommandKey commandKey, IntPtr pvaIn, IntPtr pvaOut)
            {
                if (Control.ModifierKeys.HasFlag(Keys.Alt))
                {
                    // If the service passed in is not of this type, nothing is intercepted.
                    VsCommonCommandSerivce cmdSrvEx = cmdSrv as VsCommonCommandSerivce;
                    if (cmdSrvEx != null)
                    {
                        if (cmdSrvEx.codeComparePackage.ProcessAppClosing())
                            return VSConstants.S_OK;
                    }
                }
                return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
            }

            /// <summary>
            /// No status is ever set here, so the Exit command's enabled and visible state comes
            /// from elsewhere.
            /// </summary>
            public int QueryStatus(VsCommandService cmdSrv, IActionService actionService, VsCommandKey commandKey, OLECMD[] prgCmds, IntPtr pCmdText)
            {
                return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
            }
        }
        #endregion
    }
}
