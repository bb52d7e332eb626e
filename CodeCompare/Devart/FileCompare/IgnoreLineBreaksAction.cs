/*
 * A latched action that flips the IgnoreNewLines option of a FileCompareControl. It is always
 * enabled, and its Latched state is the option's current value, so the toggle always matches the
 * options.
 */
using Devart.Common.IoC;

namespace Devart.FileCompare
{
  public class IgnoreLineBreaksAction : IAction, ILatchedAction
  {
    private readonly FileCompareControl comparisonControl;

    public IgnoreLineBreaksAction(FileCompareControl compareControl)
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
      get { return CompareControl.Options.IgnoreNewLines; }
    }

    public string Description
    {
      get { return Resources.Strings.Description_IgnoreNewLines; }
    }

    public bool Execute(params object[] args)
    {
      // Toggles by inversion, so each call undoes the previous one; the method always returns
      // true.
      CompareControl.Options.IgnoreNewLines = !CompareControl.Options.IgnoreNewLines;
      return true;
    }

    #endregion
  }
}
