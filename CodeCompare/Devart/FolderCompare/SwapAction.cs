/*
 * An always-enabled action that swaps the two compared folders through the control's Controller.
 */
using Devart.Common.IoC;

#region IncludedNamespaces

using Devart.Common;

#endregion IncludedNamespaces

namespace Devart.FolderCompare
{
    #region Public interfaces

    public class SwapAction : IAction
    {
        private FolderCompareControl _compareControl;
        public SwapAction(FolderCompareControl compareControl)
        {
            _compareControl = compareControl;
        }

        public bool Enabled
        {
            get { return true; }
        }

        public string Description
        {
            get { return Strings.ToolTip_SwapFolders; }
        }

        /// <summary>
        /// Delegates to Controller.SwapFolders and then returns true.
        /// </summary>
        public bool Execute(params object[] args)
        {
            _compareControl.Controller.SwapFolders();
            return true;
        }

        #endregion Public interfaces
    }
}
