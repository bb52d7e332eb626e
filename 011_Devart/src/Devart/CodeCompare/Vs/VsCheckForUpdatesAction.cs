/*
 * Always-enabled menu action that starts an update check through UpdateChecker with a true
 * argument and always reports success.
 */
using Devart.Common.IoC;
using Devart.CodeCompare.Properties;

namespace Devart.CodeCompare.Vs
{
  public class VsCheckForUpdatesAction : IAction
  {
    #region IAction Members

    public bool Enabled
    {
      get { return true; }
    }

    public string Description
    {
      get { return Strings.VsAction_CheckForUpdates;}
    }

    public bool Execute(params object[] args)
    {
      UpdateChecker.StartUpdateCheck(true);
      return true;
    }

    #endregion
  }
}
