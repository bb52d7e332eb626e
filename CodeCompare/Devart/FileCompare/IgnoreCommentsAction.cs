/*
 * A latched action that flips the IgnoreComments option of a FileCompareControl and reports that
 * option as its Latched state. It is enabled only when the visible compare units share one
 * language parser type and the parser provider supports that type.
 */
using Devart.Common.IoC;

namespace Devart.FileCompare
{
  public class IgnoreCommentsAction : IAction, ILatchedAction
  {
    private readonly FileCompareControl compareControl;

    public IgnoreCommentsAction(FileCompareControl compareControl)
    {
      this.compareControl = compareControl;
    }

    #region Properties

    protected FileCompareControl CompareControl
    {
      get { return compareControl; }
    }

    #endregion

    #region ILatchedAction Members

    public bool Enabled
    {
      get
      {
        CodeParserEnum type = CodeParserEnum.None;
        foreach (FileCompareUnit unit in compareControl.UnitsContainer.VisibleUnits)
        {
          CodeParserEnum currentType = compareControl.LanguageObtainService.GetLanguageParserType(unit);
          // A mismatch is caught only once type holds a non-None value. For example, None followed
          // by A just sets type to A, while A followed by None returns false.
          if (type != CodeParserEnum.None && currentType != type)
            return false;
          type = currentType;
        }
        // With no visible units, type stays None and the result rests on the provider's answer for
        // None.
        return CompareControl.QWParserProvider.IsSupportPurser(type);
      }
    }

    public bool Latched
    {
      get { return CompareControl.Options.IgnoreComments; }
    }

    public string Description
    {
      get { return Resources.Strings.Description_IgnoreComments; }
    }

    public bool Execute(params object[] args)
    {
      CompareControl.Options.IgnoreComments = !CompareControl.Options.IgnoreComments;
      return true;
    }

    #endregion
  }
}
