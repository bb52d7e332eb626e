/*
 * Refreshes by running BrowseAction through the compare control's action service and passing back
 * that action's result, so this action succeeds or fails just as BrowseAction does.
 */
using Devart.Common.IoC;

namespace Devart.FileCompare
{
  public class StartRefreshAction : IAction
  {
    private readonly FileCompareControl _compareControl;

    public StartRefreshAction(FileCompareControl compareControl)
    {
      _compareControl = compareControl;
    }

    #region IAction members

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
        return StringTable.GetString(1687577959);
      }
    }

    public bool Execute(params object[] args)
    {
      return _compareControl.ActionService.ExecuteAction<BrowseAction>();
    }
    #endregion
  }
}
