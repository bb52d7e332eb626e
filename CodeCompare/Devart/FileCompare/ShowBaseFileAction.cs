/*
 * Toggles the fourth layout unit used for a base file. When no visible unit already shows the base
 * file or a part of it, the action then switches to a view mode that can show it. The action is
 * enabled and visible only while the control has a base file to compare.
 */
using System;
using System.Windows.Forms;

using Devart.Common.Options;
using Devart.Common.IoC;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Devart.Common;

namespace Devart.FileCompare
{
  public class ShowBaseFileAction : IAction, ILatchedAction, IVisibleAction
  {
    private readonly FileCompareControl _compareControl;

    public ShowBaseFileAction(FileCompareControl compareControl)
    {
      _compareControl = compareControl;
    }

    #region IAction Members

    public bool Latched
    {
      get
      {
        return _compareControl.LayoutManager.IsUseForthUnit;
      }
    }

    public bool Enabled
    {
      get
      {
        return _compareControl.GetComparedFile(ComparedItemType.BaseFile) != null;
      }
    }

    public string Description
    {
      get
      {
        return StringTable.GetString(1687578222);
      }
    }

    public bool Execute(params object[] args)
    {
      _compareControl.LayoutManager.IsUseForthUnit = !_compareControl.LayoutManager.IsUseForthUnit;

      bool canShow = true;

      foreach (FileCompareUnit unit in _compareControl.UnitsContainer.VisibleUnits)
      {
        if (unit.ComparedFile.Type == ComparedItemType.BaseFile || unit.ComparedFile.Type == ComparedItemType.BaseFilePart)
        {
          canShow = false;
          break;
        }
      }

      // With the BaseVersionMergeViewAccess licence the left-centre-right view is chosen. Without
      // it, a CenterUnitIndex of 0 picks the centre-right view and any other index picks the
      // left-right view.
      if (canShow)
      {
        if (_compareControl.GetService<ILicenseChecker>().CheckLicense(ProFeature.BaseVersionMergeViewAccess))
        {
          _compareControl.ActionService.ExecuteAction<LeftCenterRightViewModeAction>();
        }
        else
        {
          if (_compareControl.LayoutManager.LayoutInfo.CenterUnitIndex == 0)
          {
            _compareControl.ActionService.ExecuteAction<CenterRightViewModeAction>();
          }
          else
          {
            _compareControl.ActionService.ExecuteAction<LeftRightViewModeAction>();
          }
        }
      }
      
      // Returns true whether or not the view mode changed.
      return true;
    }
    #endregion

    #region IVisibleAction Members

    public bool Visible
    {
      get
      {
        return Enabled;
      }
    }

    #endregion
  }
}
