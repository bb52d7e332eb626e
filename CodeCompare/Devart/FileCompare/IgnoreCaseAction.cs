/*
 * A latched (toggle) action that flips the IgnoreCase option of a FileCompareControl. It is always
 * enabled, and its Latched state reads the option's current value, so the toggle follows any other
 * change to the options.
 */
using Devart.Common.IoC;

namespace Devart.FileCompare
{
  public class IgnoreCaseAction : IAction, ILatchedAction
  {
    private readonly FileCompareControl comparisonControl;

    public IgnoreCaseAction(FileCompareControl compareControl)
    {
      this.comparisonControl = compareControl;
    }

    #region Properties

    protected FileCompareControl CompareControl
    {
      get { return comparisonControl; }
    }

    #endregion

    #region ILatchedAction Members

    public bool Enabled
    {
      get { return true; }
    }

    public bool Latched
    {
      get { return CompareControl.Options.IgnoreCase; }
    }

    public string Description
    {
      get { return Resources.Strings.Description_IgnoreCase; }
    }

    public bool Execute(params object[] args)
    {
      // Inverting in place means two calls restore the original value; the method reports success
      // unconditionally.
      CompareControl.Options.IgnoreCase = !CompareControl.Options.IgnoreCase;
      return true;
    }

    #endregion
  }
}
