/*
 * Toggles the static DifferenceExplorerOptionsService.SortByTypeAndAlphabetical option. Latched
 * reports its current value and Execute inverts it, so every instance of this action shows the
 * same latch, read from the shared option.
 */
using Devart.Common.Options;
using Devart.Common.IoC;
using Devart.Shell.TextCompare;


namespace Devart.FileCompare
{
  /// <summary>
  /// The class to process the SNSortByTypeAndAlphabetical action <see cref="Devart.Common.IoC.IAction"/>.
  /// </summary>
  public class SNSortByTypeAndAlphabeticalAction : IAction, ILatchedAction
  {
    private readonly IocServiceProvider _serviceProvider;
    
    public SNSortByTypeAndAlphabeticalAction(IocServiceProvider serviceProvider)
    {
      _serviceProvider = serviceProvider;
    }

    #region IAction Members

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
        return DifferenceExplorerOptionsService.SortByTypeAndAlphabetical;
      }
    }

    public string Description
    {
      get
      {
        return StringTable.GetString(1687578338);
      }
    }

    /// <summary>
    /// Ignores args and inverts the option on each call, so two calls restore it; the method
    /// returns true on every call.
    /// </summary>
    public bool Execute(params object[] args)
    {
      DifferenceExplorerOptionsService.SortByTypeAndAlphabetical = !DifferenceExplorerOptionsService.SortByTypeAndAlphabetical;

      return true;
    }
    #endregion
  }
}
