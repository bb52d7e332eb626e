/*
 * Routes Visual Studio command execution and status queries to application actions. A derived
 * class fills two maps in InitializeLinks, one from a command set GUID and command ID to an action
 * type and one back again. Exec and QueryStatus look up the command, then serve it through a new
 * ICustomOperation or through the IAction held by the given action service. Otherwise they defer
 * to the parent service, and the root of the chain answers not supported.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Devart.Shell.TextCompare;
using Devart.Common.IoC;
using Devart.Shell.Compare;

namespace Devart.CodeCompare.Vs
{
    internal abstract class VsCommandService
    {
        private readonly Dictionary<VsCommandKey, Type> commandToAction = new Dictionary<VsCommandKey, Type>();
        private readonly Dictionary<Type, VsCommandKey> actionToCommand = new Dictionary<Type, VsCommandKey>();
        private readonly VsCommandService parentCommandService;

        /// <summary>
        /// InitializeLinks runs from this constructor, before any derived constructor body, so
        /// overrides must not read fields that the derived constructor sets; the maps are ready
        /// because field initializers run first.
        /// </summary>
        public VsCommandService(VsCommandService parentCommandService)
        {
            this.parentCommandService = parentCommandService;
            InitializeLinks();
        }

        /// <summary>
        /// Handlers that bypass the action service; Activator.CreateInstance builds a new one on
        /// every call, so each needs a public parameterless constructor and keeps no state between
        /// calls.
        /// </summary>
        protected interface ICustomOperation
        {
            int Execute(VsCommandService cmdSrv, IActionService actionService, VsCommandKey commandKey, IntPtr pvaIn, IntPtr pvaOut);
            int QueryStatus(VsCommandService cmdSrv, IActionService actionService, VsCommandKey commandKey, OLECMD[] prgCmds, IntPtr pCmdText);
        }

        protected abstract void InitializeLinks();

        public int Exec(IActionService actionService, ref Guid pguidCmdGroup, UInt32 nCmdID, UInt32 nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            VsCommandKey cmdKey = new VsCommandKey(pguidCmdGroup, (int)nCmdID);
            if (commandToAction.ContainsKey(cmdKey))
            {
                Type actionType = commandToAction[cmdKey];
                if (Array.IndexOf(actionType.GetInterfaces(), typeof(ICustomOperation)) != -1)
                {
                    return ((ICustomOperation)(Activator.CreateInstance(actionType))).Execute(this, actionService, cmdKey, pvaIn, pvaOut);
                }
                else
                {
                    if (actionService.HasAction(actionType))
                    {
                        IAction action = actionService.GetAction(actionType);
                        // A disabled action is skipped, yet S_OK is still returned, so the command
                        // counts as handled and never reaches the parent.
                        if (action.Enabled)
                            action.Execute();
                        return VSConstants.S_OK;
                    }
                }
            }

            // Reached when the key is unmapped or when the action service lacks the action.
            if (parentCommandService != null)
                return parentCommandService.Exec(actionService, ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
            else
                return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
        }

        public int QueryStatus(IActionService actionService, ref Guid pguidCmdGroup, UInt32 cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            // Only the first entry of prgCmds is looked up; cCmds is just passed on to the parent.
            VsCommandKey cmdKey = new VsCommandKey(pguidCmdGroup, (int)prgCmds[0].cmdID);
            if (commandToAction.ContainsKey(cmdKey))
            {
                Type actionType = commandToAction[cmdKey];
                if (Array.IndexOf(actionType.GetInterfaces(), typeof(ICustomOperation)) != -1)
                {
                    return ((ICustomOperation)(Activator.CreateInstance(actionType))).QueryStatus(this, actionService, cmdKey, prgCmds, pCmdText);
                }
                else
                {
                    if (actionService.HasAction(actionType))
                    {
                        SetActionStatus(actionService.GetAction(actionType), prgCmds, pCmdText);
                        return VSConstants.S_OK;
                    }
                }
            }

            if (parentCommandService != null)
                return parentCommandService.QueryStatus(actionService, ref pguidCmdGroup, cCmds, prgCmds, pCmdText);
            else
                return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
        }

        /// <summary>
        /// Because RegisterLink keeps only the first key for each action type, an action bound to
        /// several commands reports the earliest one; when the result is false the outputs are
        /// Guid.Empty and -1.
        /// </summary>
        public bool GetCommandByActionType(Type actionType, out Guid commandGuid, out int commandID)
        {
            commandGuid = Guid.Empty;
            commandID = -1;
            VsCommandKey cmdKey;
            if (actionToCommand.TryGetValue(actionType, out cmdKey))
            {
                commandGuid = cmdKey.CommandSetGuid;
                commandID = cmdKey.CommandID;
                return true;
            }
            return false;
        }

        internal void SetActionStatus(IAction actionInstance, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            if (actionInstance == null)
                return;

            // Flags grow from SUPPORTED: an enabled, unlatched, visible action gives
            // SUPPORTED|ENABLED, and a disabled, latched one gives SUPPORTED|LATCHED; a null
            // action leaves prgCmds[0] untouched.
            OLECMDF commandFlag = OLECMDF.OLECMDF_SUPPORTED;
            if (actionInstance.Enabled)
                commandFlag |= OLECMDF.OLECMDF_ENABLED;
            if ((actionInstance is ILatchedAction) && (actionInstance as ILatchedAction).Latched)
                commandFlag |= OLECMDF.OLECMDF_LATCHED;
            if ((actionInstance is IVisibleAction) && !(actionInstance as IVisibleAction).Visible)
                commandFlag |= OLECMDF.OLECMDF_INVISIBLE;
            if (actionInstance is IDynamicTextAction)
                VsDocumentUtils.SetVsCommandText((actionInstance as IDynamicTextAction).Text, ref pCmdText);

            prgCmds[0].cmdf = (uint)commandFlag;
        }

        /// <summary>
        /// A repeated GUID and ID pair makes Dictionary.Add throw, while one action type may serve
        /// several commands.
        /// </summary>
        protected void RegisterLink(Guid cmdSrvGuid, int commandId, Type actionType)
        {
            VsCommandKey commandKey = new VsCommandKey(cmdSrvGuid, commandId);
            commandToAction.Add(commandKey, actionType);
            if (!actionToCommand.ContainsKey(actionType))
                actionToCommand.Add(actionType, commandKey);
        }
    }
}
