/*
 * Adjusts the per-symbol memory estimate for Studio comparisons using the Studio options group,
 * and defers to the base estimate when that group is missing.
 */
using Devart.FileCompare;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.Compare;
using Devart.Common.IoC;

namespace Devart.CodeCompare.Studio
{
 public class StudioMemoryTrackService : MemoryTrackService
 {

  public StudioMemoryTrackService(IocServiceProvider serviceProvider)
   : base(serviceProvider)
  {
  }

  protected override long GetOneSymbolMemoryNeeds(long fileSize)
  {
   StudioOptionGroup options = ServiceManager.Options.GetOptionGroup(StudioSettings.NodeOptions) as StudioOptionGroup;
   if (options != null)
   {
    // With this flag set, files above the threshold get 10 and smaller ones use the base estimate,
    // e.g. with a threshold of 500 a size of 600 gives 10 and 400 goes to base; with the flag
    // clear every file gets 10.
    if ((bool)options.GetValue(ComparisonOptions.IgnoreMemorySafetyCheckName))
    {
     int shortFileMaxSize = GetIntFromOption(options, ComparisonOptions.MinimumFileSizeToOptimalOptionsName);
     if (fileSize > shortFileMaxSize)
      return 10;
    }
    else
     return 10;
   }
   return base.GetOneSymbolMemoryNeeds(fileSize);
  }

  private int GetIntFromOption(IOptionGroup options, string optionName)
  {
   int res;
   // A stored value that won't parse falls back to the option's default, and if that fails too,
   // TryParse leaves res at 0.
   if (int.TryParse(options.GetValue(optionName).ToString(), out res))
    return res;
   else
   {
    int.TryParse(options.GetDefaultValue(optionName).ToString(), out res);
    return res;
   }
  }
 }
}
