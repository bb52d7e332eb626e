/*
 * An action that is always enabled and opens the licence form for the current product.
 */
using Devart.Common;
using Devart.Common.IoC;

namespace Devart.CodeCompare
{
    /// <summary>Going pro means entering a licence key.</summary>
    public class GoProAction : IAction
    {
        public bool Enabled
        {
            get { return true; }
        }

        public string Description
        {
            get { return "Go Pro"; }
        }

        /// <summary>
        /// Returns true only when the licence form closes with OK, and the arguments are ignored.
        /// </summary>
        public bool Execute(params object[] args)
        {
            return LicenseForm.Show(GlobalServices.ProductInfo) == System.Windows.Forms.DialogResult.OK;
        }
    }
}
