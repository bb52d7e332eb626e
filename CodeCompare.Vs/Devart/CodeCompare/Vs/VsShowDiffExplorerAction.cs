/*
 * Shows the package's VsStructureNavigatorPane tool window after a license check for the
 * Difference Explorer feature, creating the window on first use.
 */
using System;
using System.ComponentModel.Design;
using Devart.Common.IoC;
using Devart.Shell.Compare;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio;

namespace Devart.CodeCompare.Vs
{
    /// <summary>
    /// This action will create Difference Explorer tool window if it doesn't exist yet or switch to its window if it is active.
    /// </summary>
    public class VsShowDiffExplorerAction : IAction
    {
        private readonly Package package;
        private readonly IocServiceProvider serviceProvider;

        /// <summary>
        /// The package is resolved once here, so the provider must already hold a Package when the
        /// action is built.
        /// </summary>
        public VsShowDiffExplorerAction(IocServiceProvider serviceProvider)
        {
            package = serviceProvider.Resolve<Package>();
            this.serviceProvider = serviceProvider;
        }

        public bool Enabled
        {
            get
            {
                return true;
            }
        }
        public string Description
        {
            get { return "Difference Explorer Action"; }
        }

        /// <summary>
        /// Returns false when the license check fails or no pane or frame is available; passing
        /// true to FindToolWindow creates instance 0 when it does not exist yet.
        /// </summary>
        public bool Execute(params object[] args)
        {
            if (!serviceProvider.Resolve<ILicenseChecker>().CheckLicense(ProFeature.VsDifferenceExplorer))
                return false;
            
            var dePane = package.FindToolWindow(typeof(VsStructureNavigatorPane), 0, true) as VsStructureNavigatorPane;

            if (dePane != null)
            {
                var windowFrame = dePane.Frame as IVsWindowFrame;
                if (windowFrame != null)
                {
                    global::TrialChecks_8796EF53C0F3AD4E93BA1CD2411A5AFA.Check();
        // ThrowOnFailure turns a failing HRESULT from Show into an exception rather than a false
        // result.
        ErrorHandler.ThrowOnFailure(windowFrame.Show());
        return true;
                }
            }

            return false;
        }
    }
}
