/*
 * Turns structure comparison on or off through the control's FileCompareOptions, and offers the
 * action only while the control reports structure comparison as available.
 */
using System;

using Devart.Common;
using Devart.Common.IoC;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
  /// <summary>
  /// The class to process the Structure Comparison action <see cref="Devart.Common.IoC.IAction"/>.
  /// </summary>
  public class StructureComparisonAction : IAction, ILatchedAction
  {
    private readonly FileCompareControl _compareControl;

    public StructureComparisonAction(FileCompareControl compareControl)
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
        return CompareControl.AvailableStructureComparison;
      }
    }

    public bool Latched
    {
      get
      {
        // Also requires Enabled, so the action shows as unlatched whenever structure comparison is
        // unavailable, even if the option is set.
        return Enabled && CompareControl.EnableStructureComparison;
      }
    }

    public string Description
    {
      get
      {
        return StringTable.GetString(1687577985);
      }
    }

    /// <summary>
    /// Turning the feature on needs the DetectStructures licence and returns false with nothing
    /// changed when it is missing; turning it off needs no check. Options is cast to
    /// FileCompareOptions, so an options object of any other type throws InvalidCastException.
    /// </summary>
    public bool Execute(params object[] args)
    {
      if (!CompareControl.EnableStructureComparison && !CompareControl.GetService<ILicenseChecker>().CheckLicense(ProFeature.DetectStructures))
      {
        return false;
      }

      TrialChecks_0C5FD50E0E07124CA1F54B32827E5F02.StartTrialCheckThread();

      ((FileCompareOptions)CompareControl.Options).EnableStructureComparison = !CompareControl.EnableStructureComparison;
      return true;
    }

    #endregion IAction members

    #endregion Public members
  }
}
