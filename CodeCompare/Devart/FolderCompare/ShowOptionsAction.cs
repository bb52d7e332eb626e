/*
 * An always-enabled action that opens the folder compare options dialog. Its caption and tooltip
 * come from Strings, and the dialog is reached through a service looked up when the action runs.
 */
namespace Devart.FolderCompare
{
    using Devart.Common;
    using Devart.Common.IoC;
    using Devart.CodeCompare;
    using Devart.Shell.Compare;

    public class ShowOptionsAction : IAction, ICaptionProvider
    {
        private readonly FolderCompareControl compareControl;

        public ShowOptionsAction(FolderCompareControl compareControl)
        {
            this.compareControl = compareControl;
        }

        #region IAction Members

        public bool Enabled
        {
            get { return true; }
        }

        public string Description
        {
            get { return Strings.ToolTip_ShowOptionsDialog; }
        }

        /// <summary>
        /// Looks up IFolderCompareService in the global service provider and opens the dialog only
        /// when a service is found; it returns true either way.
        /// </summary>
        public bool Execute(params object[] args)
        {
            IFolderCompareService IFolderCompareService = GlobalServices.ServiceProvider.TryResolve<IFolderCompareService>();
            if (IFolderCompareService != null)
                IFolderCompareService.ShowOptionDialog(Strings.DialogTitle_ShowOptions);
            return true;
        }

        public string Caption
        {
            get { return Strings.Caption_Options; }
        }

        #endregion
    }
}
