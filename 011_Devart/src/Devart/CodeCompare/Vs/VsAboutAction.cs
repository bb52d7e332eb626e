/*
 * Always-enabled menu action that opens the about dialog modally and reports success once the user
 * closes it.
 */
using System.Windows.Forms;
using Devart.Common.IoC;
using Devart.CodeCompare.Properties;

namespace Devart.CodeCompare.Vs
{
  public class VsAboutAction : IAction
  {
    #region IAction Members

    public bool Enabled
    {
      get { return true; }
    }
    public string Description
    {
      get { return Strings.VsAction_About;}
    }
    public bool Execute(params object[] args)
    {
      Form dlg = new AboutForm();
      dlg.ShowDialog();
      return true;
    }

    #endregion
  }
}
