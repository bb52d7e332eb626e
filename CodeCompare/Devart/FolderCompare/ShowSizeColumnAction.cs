/*
 * A latched toggle for the size column, bound to the Options object of the owning
 * FolderCompareControl.
 */
namespace Devart.FolderCompare
{
    using Devart.Common;
    using Devart.Common.IoC;

    public class ShowSizeColumnAction : IAction, ILatchedAction
    {
        private readonly FolderCompareControl compareControl;

        public ShowSizeColumnAction(FolderCompareControl compareControl)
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
            get { return Strings.ToolTip_ShowSizesColumn; }
        }

        /// <summary>
        /// Flips IsShowSizeColumn on each call and then returns true.
        /// </summary>
        public bool Execute(params object[] args)
        {
            this.compareControl.Options.IsShowSizeColumn = !this.compareControl.Options.IsShowSizeColumn;
            return true;
        }

        /// <summary>
        /// Reads the same flag, so the toggle appears latched while the size column is shown.
        /// </summary>
        public bool Latched
        {
            get { return this.compareControl.Options.IsShowSizeColumn; }
        }

        #endregion
    }
}
