/*
 * Switches the FindSimilarLines option in the compare control's options. Licence checks govern
 * both the latch that is shown and whether the option may be turned on.
 */
using Devart.Common;
using Devart.Common.IoC;
using Devart.Common.Options;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
  /// <summary>
  /// The class to process the SimilarLinesDetectionOn action <see cref="Devart.Common.IoC.IAction"/>.
  /// </summary>
  public class SimilarLinesDetectionAction : IAction, ILatchedAction
  {
    private readonly FileCompareControl _compareControl;

    public SimilarLinesDetectionAction(FileCompareControl compareControl)
    {
      _compareControl = compareControl;
    }

    #region Properties

    protected FileCompareControl CompareControl
    {
      get
      {
        return _compareControl;
      }
    }

    #endregion Properties

    #region Public members

    #region IAction members

    public bool Enabled
    {
      get
      {
        return true;
      }
    }

    public bool Latched
    {
      get
      {
        // Without the BaseVersionMergeViewAccess licence the action always shows as unlatched,
        // whatever FindSimilarLines holds.
        if (!CompareControl.GetService<ILicenseChecker>().CheckLicense(ProFeature.BaseVersionMergeViewAccess)) 
        {
          return false;
        }
        return CompareControl.Options.FindSimilarLines; 
      }
    }

    public string Description
    {
      get
      {
        return StringTable.GetString(1687578251);
      }
    }

    public bool Execute(params object[] args)
    {
      // The new value is the inverse of Latched, not of the raw option. Turning the option on
      // needs the DetectSimilarities licence and returns false with nothing changed when it is
      // missing; turning it off needs no check.
      bool isLatched = Latched;
      if (!isLatched && !CompareControl.GetService<ILicenseChecker>().CheckLicense(ProFeature.DetectSimilarities)) 
      {
        return false;
      }

      // Reached only after the licence check passes, so a refused call starts no trial check
      // thread.
      TrialChecks_E3A309F4393CD847B345BE3BA0450A7F.StartTrialCheckThread();

      CompareControl.Options.FindSimilarLines = !isLatched;
      return true;
    }

    #endregion IAction members

    #endregion Public members
  }
}
