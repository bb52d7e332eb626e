/*
 * Folder comparison action that implements IAction directly. Execute checks the licence and for
 * updates, normalises the arguments and creates an empty temp moniker file. It stores the
 * arguments in ComparedArgsMap under that path and then opens the document.
 */
using System.IO;
using System.Windows;
using Devart.Shell.Compare;
using Devart.FolderCompare;
using Devart.Common.IoC;

namespace Devart.CodeCompare.Vs {
  public class VsCreateFolderCompareAction : IAction
  {
    /// <summary>
    /// Separate from the file compare action's counter.
    /// </summary>
    static int diffCounter = 1;

    public virtual bool Enabled {
      get { return true; }
    }

    public string Description { get { return "Compare in Folders"; } }

    public bool Execute(params object[] args) {
      // With no licence checker registered the check is skipped; a failed check returns false
      // before any file is created.
      ILicenseChecker licenseChecker = GlobalServices.ServiceProvider.Resolve<ILicenseChecker>();
      if (licenseChecker != null)
      {
        if(!licenseChecker.CheckLicenseUpdate())
        {
          return false;
        }
      }
      UpdateChecker.CheckForUpdates();
      ComparedArgs comparedArgs;
      // Anything other than a single ComparedArgs falls back to ComparedArgs.Empty.
      if (args.Length == 1 && args[0] is ComparedArgs) {
        comparedArgs = args[0] as ComparedArgs;
      }
      else {
        comparedArgs = ComparedArgs.Empty;
      }
      string filename = VsCreateActionUtils.GetDefaultDiffName("Compare", ref diffCounter, ".codecompare");
      if (File.Exists(filename)) {
        File.Delete(filename);
      }
      File.Create(filename).Close();

      // The arguments are stored under the moniker path before the document for that path is
      // opened.
      ComparedArgsMap.Instance.Add(filename, comparedArgs);
      VsCreateActionUtils.InstantiateDiffDoc(filename);

      return true;
    }
  }
}
