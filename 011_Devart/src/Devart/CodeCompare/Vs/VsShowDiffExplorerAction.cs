/*
 * Opens the Diff Explorer tool window. After the license checker approves
 * ProFeature.CaseSensitiveSearch, it finds or creates the VsStructureNavigatorPane and shows its
 * frame. It returns false when the check fails or when no pane or frame is found.
 */
using Devart.Common.IoC;
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.Shell.Compare;
using Devart.Shell.Utils;

namespace Devart.CodeCompare.Vs
{
  
  public class VsShowDiffExplorerAction : IAction
  {
    private readonly Microsoft.VisualStudio.Shell.Package package;
    private readonly IocServiceProvider serviceProvider;

    public VsShowDiffExplorerAction(IocServiceProvider serviceProvider)
    {
      package = serviceProvider.Resolve<Microsoft.VisualStudio.Shell.Package>();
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
      get
      {
        return @"Show Diff Explorer";
      }
    }

    public bool Execute(params object[] args)
    {
      if (!serviceProvider.Resolve<ILicenseChecker>().CheckLicense(ProFeature.CaseSensitiveSearch))
        return false;

      var pane = package.FindToolWindow(typeof(VsStructureNavigatorPane), 0, true) as VsStructureNavigatorPane;

      if (pane != null)
      {
        var windowFrame = pane.Frame as IVsWindowFrame;

        if (windowFrame != null)
        {
          // A failing Show result is thrown by ThrowOnFailure rather than reported as false.
          ErrorHandler.ThrowOnFailure(windowFrame.Show());
          return true;
        }
      }

      return false;
    }
  }
}
