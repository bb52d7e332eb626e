using Devart.Common;
using Devart.Common.IoC;
using Devart.Shell;

namespace Devart.CodeCompare
{
    /// <summary>
    /// Feed back action.
    /// </summary>
    public class FeedbackAction : IAction
    {
        public FeedbackAction()
        {
        }

        /// <summary>
        /// Gets a value indicating whether action available for executing.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public bool Enabled
        {
            // Always available, whatever the application state.
            get { return true; }
        }

        /// <summary>
        /// Gets the action description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get { return "Send feedback";}
        }

        /// <summary>
        /// Executes the specified action.
        /// </summary>
        /// <param name="args">The args.</param>
        /// <returns>
        /// <c>true</c> if action succeed; otherwise, <c>false</c>.
        /// </returns>
        public bool Execute(params object[] args)
        {
            IProductInfo info = GlobalServices.ProductInfo;
            if (info != null)
            {
                // With no product info registered, nothing is opened.
                MiscUtils.OpenLink(info.GetString(ProductInfoString.SupportUrl));
            }
            // Reports success even when no link was opened.
            return true;
        }
    }
}
