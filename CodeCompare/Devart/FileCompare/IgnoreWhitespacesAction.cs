/*
 * A latched action that flips the IgnoreSpaces option of a FileCompareControl. It is always
 * enabled, and its Latched state mirrors the option's current value.
 */
using Devart.Common.IoC;

namespace Devart.FileCompare
{
  public class IgnoreWhitespacesAction : IAction, ILatchedAction
  {
    private readonly FileCompareControl comparisonControl;

    public IgnoreWhitespacesAction(FileCompareControl compareControl)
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
      get { return CompareControl.Options.IgnoreSpaces; }
    }

    public string Description
    {
      get { return Resources.Strings.Description_IgnoreSpaces; }
    }

    public bool Execute(params object[] args)
    {
      // Inverts the current option value and always reports success.
      CompareControl.Options.IgnoreSpaces = !CompareControl.Options.IgnoreSpaces;
      return true;
    }

    #endregion
  }
}
