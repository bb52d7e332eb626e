/*
 * Static tables of Guids and command group strings, each derived from StringLookup except one
 * literal character array. Field values are computed once by the static initializers when a class
 * is first touched, while the CommandGroups string getters call StringLookup.hn anew on every call
 * and its Guid getters return the cached private fields. Several getters pass the same argument as
 * another one, as noted below.
 */
using System;

static class Guids
{
  public static readonly Guid ServiceGuid = StringLookup.GuidOf(StringLookup.hn(-326487904));
  public static readonly Guid ComparisonGuid = StringLookup.GuidOf(StringLookup.hn(-326487813));
  /// <summary>
  /// A literal character list, unlike the Guid fields around it; readonly fixes only the array
  /// reference, not its elements.
  /// </summary>
  public static readonly char[] InvalidFileNameChars = new char[] { '\\', '|', '/', ':', '*', '?', '"', '<', '>' };
  public static readonly Guid FirstPackageGuid = StringLookup.GuidOf(StringLookup.hn(-326488042));
  public static readonly Guid SecondPackageGuid = StringLookup.GuidOf(StringLookup.hn(-326488029));
  public static readonly Guid ThirdPackageGuid = StringLookup.GuidOf(StringLookup.hn(-326487952));
  public static readonly Guid FourthPackageGuid = StringLookup.GuidOf(StringLookup.hn(-326486131));
  public static readonly Guid FifthPackageGuid = StringLookup.GuidOf(StringLookup.hn(-326486056));
  public static readonly Guid SixthPackageGuid = StringLookup.GuidOf(StringLookup.hn(-326486029));
}

static class CommandGroups
{
  private static readonly Guid _firstGuid = StringLookup.GuidOf(StringLookup.hn(-326491588));
  private static readonly Guid _secondGuid = StringLookup.GuidOf(StringLookup.hn(-326491575));
  private static readonly Guid _thirdGuid = StringLookup.GuidOf(StringLookup.hn(-326491546));

  public static string GetTextCompareGroup()
  {
    return StringLookup.hn(-326488833);
  }

  public static string GetFileCompareGroup()
  {
    return StringLookup.hn(-326491725);
  }

  public static string GetMergeGroup()
  {
    return StringLookup.hn(-326489086);
  }

  public static string GetLayoutGroup()
  {
    return StringLookup.hn(-326488863);
  }

  /// <summary>
  /// Same StringLookup.hn argument as GetFileCompareGroup; FileCompareDocument passes this value to
  /// its base constructor.
  /// </summary>
  public static string GetActivationGroup()
  {
    return StringLookup.hn(-326491725);
  }

  public static string GetRefreshGroup()
  {
    return StringLookup.hn(-326491739);
  }

  public static string GetViewGroup()
  {
    // Same argument as GetLayoutGroup.
    return StringLookup.hn(-326488863);
  }

  public static string GetLineGroup()
  {
    return StringLookup.hn(-326491691);
  }

  public static string GetNavigationGroup()
  {
    return StringLookup.hn(-326491656);
  }

  /// <summary>
  /// Same argument as GetTextCompareGroup; the Sub and Alt names below append a further value to it
  /// and are rebuilt on each call.
  /// </summary>
  public static string GetBaseGroupName()
  {
    return StringLookup.hn(-326488833);
  }

  public static string GetSubGroupName()
  {
    return GetBaseGroupName() + StringLookup.hn(-326491677);
  }

  public static string GetAltGroupName()
  {
    return GetBaseGroupName() + StringLookup.hn(-326491882);
  }

  public static Guid GetFirstGuid()
  {
    return _firstGuid;
  }

  public static Guid GetSecondGuid()
  {
    return _secondGuid;
  }

  public static Guid GetThirdGuid()
  {
    return _thirdGuid;
  }
}
