/*
 * Registers the command keys handled inside comparison windows and adds three custom operations
 * for a language combo, its drop-down list and a menu controller. Plain action types are
 * dispatched by the base class only when the window's action service holds them. The nested
 * ICustomOperation types are built anew for every Exec or QueryStatus and share state only through
 * the action service and one static re-entry flag. Both combo operations read and write COM
 * VARIANTs behind pvaIn and pvaOut, and take their data and status from a single
 * VsChooseExtensionAction. A language picked in the combo is handed to a thread-pool work item, so
 * the IDE gets its answer before the change is applied.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Devart.Common.IoC;
using Devart.FileCompare;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Editor;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Utilities;

namespace Devart.CodeCompare.Vs
{
    /// <summary>
    /// Commands for file comparison windows; unmapped keys fall through to the parent service.
    /// </summary>
    internal class VsFileCompareCommandService : VsCommandService
    {
        /// <summary>
        /// The constructor body is empty because every link is registered by the base constructor
        /// through InitializeLinks. The parent passed here receives each key this service cannot
        /// answer.
        /// </summary>
        public VsFileCompareCommandService(VsCommandService parentCommandService)
            : base(parentCommandService)
        {
        }

        /// <summary>
        /// Each RegisterLink writes to this instance's own dictionaries, so a key added twice in
        /// this method throws from Dictionary.Add during construction. The same key in the parent
        /// service is not a conflict: for a plain action type this service answers first, and the
        /// parent only sees the key when the action service here lacks the action.
        /// </summary>
        protected override void InitializeLinks()
        {
            // The same ids appear in other command sets, so a key is only unique together with its
            // GUID.
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x112, typeof(SwapLeftRightAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x113, typeof(SwapLeftCenterAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x114, typeof(SwapRightCenterAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x110, typeof(ToggleUnchangedRegionsAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x115, typeof(StartRefreshAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x130, typeof(ActivateFirstAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x131, typeof(ActivateSecondAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x132, typeof(ActivateThirdAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x133, typeof(ActivateFirstPathAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x134, typeof(ActivateSecondPathAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x135, typeof(ActivateThirdPathAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x194, typeof(CycleInputFocusByTabAction));

            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x193, typeof(AcceptBaseAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x192, typeof(AcceptMineAction));
            // The id 400 is decimal, equal to 0x190, so it sits just below 0x191 among the accept
            // commands.
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 400, typeof(AcceptResultAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x191, typeof(AcceptTheirsAction));

            // Merge commands are dispatched only when the window's action service holds these
            // action types; in a view that lacks them, the keys go on to the parent service.
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x160, typeof(MergeReplaceToLeftAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x161, typeof(MergeReplaceToRightAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x162, typeof(MergeReplaceAllToLeftAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x163, typeof(MergeReplaceAllToRightAction));

            // These three keys drive the menu controller and the language combo rather than a
            // plain action.
            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x2200, typeof(SymbolComparisonMenuControllerCustomOperation));
            // Both combo operations look up VsChooseExtensionAction by type, and that type is not
            // among the types linked in this method.
            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x112, typeof(FileExtensionCustomOperation));
            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x113, typeof(FileExtensionListCustomOperation));

            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x100, typeof(NavigateToNextAction));
            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x101, typeof(NavigateToPreviousAction));
            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x104, typeof(NavigateToNextConflictAction));
            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x105, typeof(NavigateToPreviousConflictAction));

            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x103, typeof(StructureComparisonAction));
            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x102, typeof(SynchronizeScrollbarsAction));

            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x106, typeof(IgnoreWhitespacesAction));
            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x107, typeof(IgnoreCommentsAction));
            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x109, typeof(IgnoreCaseAction));
            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x108, typeof(IgnoreLineBreaksAction));
            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x10a, typeof(SimilarLinesDetectionAction));

            // Only the actions at 0x110 and 0x111 are read by the menu controller at 0x2200; the
            // by-line action at 0x114 does not affect its state.
            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x110, typeof(SymbolComparisonBySymbolAction));
            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x111, typeof(FileComparisonByWordAction));
            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x114, typeof(FileComparisonByLineAction));

            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x124, typeof(MergeInsertAfterToLeftAction));
            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x125, typeof(MergeInsertAfterToRightAction));
            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x122, typeof(MergeInsertBeforeToLeftAction));
            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x123, typeof(MergeInsertBeforeToRightAction));
            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x126, typeof(MergeRemoveCurrentBlockAction));

            // Registration order has no effect on lookup, so ids out of sequence, such as 0x143
            // before 0x142, cause no trouble. Order matters only when one action type is linked
            // twice, where the first link becomes its reverse-lookup command.
            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x140, typeof(LeftCenterRightViewModeAction));
            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x141, typeof(CenterRightViewModeAction));
            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x143, typeof(LeftRightViewModeAction));
            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x142, typeof(LeftCenterViewModeAction));
            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x144, typeof(LeftRightBottomViewModeAction));

            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x145, typeof(ShowBaseFileAction));
            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x146, typeof(HorizontalLayoutAction));
            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x115, typeof(OpenFirstFileAction));
            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x116, typeof(OpenSecondFileAction));
            RegisterLink(GuidList.GuidFileCompareCmdSet, 0x117, typeof(OpenThirdFileAction));

            // The language choosers are plain actions in the CodeCompare command set, while the
            // combo and list keys that drive them live in the FileCompare set.
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x170, typeof(VsChooseCSExtensionAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x171, typeof(VsChooseCppExtensionAction));
            // The id 370 is decimal, equal to 0x172, so it fills the gap between 0x171 and 0x173.
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 370, typeof(VsChooseHTMLExtensionAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x173, typeof(VsChooseTextExtensionAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x174, typeof(VsChooseVBExtensionAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x175, typeof(VsChooseXMLExtensionAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x176, typeof(VsChooseAssemblerExtensionAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x177, typeof(VsChoosePascalExtensionAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x178, typeof(VsChoosePHPExtensionAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x179, typeof(VsChoosePythonExtensionAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x180, typeof(VsChooseSQLExtensionAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x181, typeof(VsChooseJavaScriptExtensionAction));
            RegisterLink(GuidList.GuidCodeCompareCmdSet, 0x182, typeof(VsChooseTypeScriptExtensionAction));
        }

        #region FileExtensionCustomOperation

        /// <summary>
        /// Fills the combo's drop-down list; the IDE passes an output variant and expects the
        /// language list back.
        /// </summary>
        protected class FileExtensionListCustomOperation : ICustomOperation
        {
            public int Execute(VsCommandService cmdSrv, IActionService actionService, VsCommandKey commandKey, IntPtr pvaIn, IntPtr pvaOut)
            {
                // HasAction is checked before GetAction on every path, so a window without the
                // chooser answers unknown group instead of reaching GetAction.
                if (actionService.HasAction<VsChooseExtensionAction>())
                {
                    VsChooseExtensionAction chooseExtensionAction = actionService.GetAction<VsChooseExtensionAction>();
                    // PtrToStructure copies the VARIANT header from pvaOut so its vt can be
                    // checked. The later GetNativeVariantForObject writes the LanguageList into
                    // that same memory.
                    System.OLE.Automation.VARIANT vaOut = (System.OLE.Automation.VARIANT)Marshal.PtrToStructure(pvaOut, typeof(System.OLE.Automation.VARIANT));
                    // The list is written when the incoming variant type is VT_EMPTY or VT_ARRAY;
                    // otherwise S_OK is returned with pvaOut untouched.
                    if (vaOut.vt == (ushort)VarEnum.VT_EMPTY || vaOut.vt == (ushort)VarEnum.VT_ARRAY)
                        Marshal.GetNativeVariantForObject(chooseExtensionAction.LanguageList, pvaOut);
                    return VSConstants.S_OK;
                }
                // Unknown group is returned when no extension chooser exists, so the base class
                // does not try the parent.
                return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;
            }

            public int QueryStatus(VsCommandService cmdSrv, IActionService actionService, VsCommandKey commandKey, OLECMD[] prgCmds, IntPtr pCmdText)
            {
                if (actionService.HasAction<VsChooseExtensionAction>())
                {
                    // Status is written by the base class helper, so the list command carries the
                    // supported, enabled, latched and invisible flags that the chooser action
                    // reports.
                    cmdSrv.SetActionStatus(actionService.GetAction<VsChooseExtensionAction>(), prgCmds, pCmdText);
                    return VSConstants.S_OK;
                }
                return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;
            }
        }

        /// <summary>
        /// The language combo itself: a value in pvaIn means the user picked a language, pvaOut
        /// alone means the IDE asks for the current one.
        /// </summary>
        protected class FileExtensionCustomOperation : ICustomOperation
        {
            /// <summary>
            /// Static, so the guard is shared by all instances, which are created anew for each
            /// call.
            /// </summary>
            private static bool suspendRecurringFileExtensionExecute;

            /// <summary>
            /// For a selection the IDE sends a BSTR in pvaIn; the name is read and queued, and S_OK
            /// is returned at once, so the return value never shows whether the change succeeded.
            /// </summary>
            public int Execute(VsCommandService cmdSrv, IActionService actionService, VsCommandKey commandKey, IntPtr pvaIn, IntPtr pvaOut)
            {
                if (actionService.HasAction<VsChooseExtensionAction>())
                {
                    VsChooseExtensionAction chooseExtensionAction = actionService.GetAction<VsChooseExtensionAction>();
                    // At least one of the two pointers is required for a combo command.
                    if (pvaIn == IntPtr.Zero && pvaOut == IntPtr.Zero)
                        return VSConstants.E_INVALIDARG;
                    // A non-zero pvaIn takes precedence: when both pointers are set, the selection
                    // is applied and pvaOut is not written.
                    if (pvaIn != IntPtr.Zero)
                    {
                        // Blocks re-entry while this selection is being handled, so a nested
                        // execute for the same combo returns at once.
                        if (FileExtensionCustomOperation.suspendRecurringFileExtensionExecute)
                            return VSConstants.S_OK;
                        // The flag is set before the variant is read and cleared in finally, so an
                        // exception while marshalling cannot leave it stuck at true.
                        FileExtensionCustomOperation.suspendRecurringFileExtensionExecute = true;
                        try
                        {
                            string str = string.Empty;
                            // pvaIn is read with Microsoft.VisualStudio.Utilities.VARIANT, whose
                            // vt is a VarEnum and which exposes bstrVal. pvaOut is read with the
                            // System.OLE.Automation struct, whose vt is compared as a ushort.
                            Microsoft.VisualStudio.Utilities.VARIANT variant = (Microsoft.VisualStudio.Utilities.VARIANT)Marshal.PtrToStructure(pvaIn, typeof(Microsoft.VisualStudio.Utilities.VARIANT));
                            // Any variant other than a BSTR leaves str empty, and an empty
                            // selection is ignored.
                            if (variant.vt == VarEnum.VT_BSTR)
                                str = Marshal.PtrToStringBSTR(variant.bstrVal);
                            // The work item captures str and the chooser. Neither changes after
                            // this point, so the queued call sees the picked value even though it
                            // runs after this method returns.
                            if (str != string.Empty)
                                ThreadPool.QueueUserWorkItem((WaitCallback)(state =>
                                {
                                    try
                                    {
                                        // Only what escapes SafeInvoker.Invoke inside the work
                                        // item reaches the handler below; nothing goes back to the
                                        // IDE, which has already received S_OK.
                                        SafeInvoker.Invoke((Delegate)new Action(() => chooseExtensionAction.Execute(str)));
                                    }
                                    catch (Exception ex)
                                    {
                                        // Exceptions here are off the calling thread and would be
                                        // lost, so they are reported by name.
                                        VsOperationFailedProvider.HandleException("VsChooseExtensionAction", ex);
                                    }
                                }));
                        }
                        finally
                        {
                            // The flag is cleared as soon as the work item is queued, so it covers
                            // only marshalling and queuing; the queued Execute(str) runs later
                            // with the flag already false.
                            FileExtensionCustomOperation.suspendRecurringFileExtensionExecute = false;
                        }
                    }
                    else
                    {
                        // pvaOut is known to be non-zero here, since pvaIn is zero in this branch
                        // and the case with both pointers zero returned E_INVALIDARG.
                        System.OLE.Automation.VARIANT vaOut = (System.OLE.Automation.VARIANT)Marshal.PtrToStructure(pvaOut, typeof(System.OLE.Automation.VARIANT));
                        // The current language is written only when the IDE sent a BSTR variant.
                        if (vaOut.vt == (ushort)VarEnum.VT_BSTR)
                            Marshal.GetNativeVariantForObject(chooseExtensionAction.CurrentLanguage, pvaOut);
                    }
                    // Both branches return S_OK, including for a rejected re-entry, an empty
                    // selection or a non-BSTR output variant, so the caller cannot tell these
                    // apart from a handled request.
                    return VSConstants.S_OK;
                }
                return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;
            }

            /// <summary>
            /// Mirrors the list operation's QueryStatus, so the combo and its drop-down list report
            /// the same flags from the one chooser action.
            /// </summary>
            public int QueryStatus(VsCommandService cmdSrv, IActionService actionService, VsCommandKey commandKey, OLECMD[] prgCmds, IntPtr pCmdText)
            {
                if (actionService.HasAction<VsChooseExtensionAction>())
                {
                    cmdSrv.SetActionStatus(actionService.GetAction<VsChooseExtensionAction>(), prgCmds, pCmdText);
                    return VSConstants.S_OK;
                }
                return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;
            }
        }
        #endregion

        #region SymbolComparisonMenuControllerCustomOperation
        /// <summary>
        /// A menu controller groups comparison granularity commands; it mirrors their combined
        /// state and runs nothing itself.
        /// </summary>
        protected class SymbolComparisonMenuControllerCustomOperation : ICustomOperation
        {
            /// <summary>
            /// Execute answers unknown group on every call. The base Exec returns a custom
            /// operation's result directly, so invoking the controller neither runs an action nor
            /// reaches the parent service.
            /// </summary>
            public int Execute(VsCommandService cmdSrv, IActionService actionService, VsCommandKey commandKey, IntPtr pvaIn, IntPtr pvaOut)
            {
                return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;
            }

            /// <summary>
            /// cmdf is assigned, not combined, so any flags the IDE left in prgCmds[0] are replaced
            /// before the OR steps below.
            /// </summary>
            public int QueryStatus(VsCommandService cmdSrv, IActionService actionService, VsCommandKey commandKey, OLECMD[] prgCmds, IntPtr pCmdText)
            {
                // Supported is set before the checks, so the flag stays even when unknown group is
                // returned.
                prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED;

                // Each action is looked up separately and left null when absent. The controller
                // reports enabled or latched only when both are found, so one missing action hides
                // the other's state.
                SymbolComparisonBySymbolAction symbolComparisonAction = null;
                if (actionService.HasAction<SymbolComparisonBySymbolAction>())
                    symbolComparisonAction = actionService.GetAction<SymbolComparisonBySymbolAction>();

                // symbolComparisonByLinesAction holds the by-word action,
                // FileComparisonByWordAction, not the by-line one.
                FileComparisonByWordAction symbolComparisonByLinesAction = null;
                if (actionService.HasAction<FileComparisonByWordAction>())
                    symbolComparisonByLinesAction = actionService.GetAction<FileComparisonByWordAction>();

                // Both actions must exist; either one enabled or latched makes the controller
                // enabled or latched.
                if ((symbolComparisonAction != null) && (symbolComparisonByLinesAction != null))
                {
                    // For example, a symbol action that is enabled and unlatched together with a
                    // word action that is disabled and latched gives SUPPORTED | ENABLED |
                    // LATCHED.
                    if (symbolComparisonAction.Enabled || symbolComparisonByLinesAction.Enabled)
                        prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_ENABLED;
                    if (symbolComparisonAction.Latched || symbolComparisonByLinesAction.Latched)
                        prgCmds[0].cmdf |= (uint)OLECMDF.OLECMDF_LATCHED;
                    return VSConstants.S_OK;
                }
                else
                    return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;
            }
        }
        #endregion
    }
}
