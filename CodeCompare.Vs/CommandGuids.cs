/*
 * Fixed GUIDs for the package's command groups, editor factory, editor frame type, options page
 * and comparison service. PackageGuid is taken from the package type's Type.GUID rather than
 * written out here.
 */
using System;

internal static class CommandGuids
{
  public static readonly Guid ComparisonServiceGuid = new Guid("10054af8-65d5-4370-b0aa-f52091c73efe");

  public static readonly Guid EditorFactoryGuid = new Guid("0f43f2db-3cfe-4679-a607-2ae00d842ae3");

  public static readonly Guid PackageGuid = typeof(Devart.CodeCompare.Vs.VsCodeComparePackage).GUID;

  /// <summary>
  /// Together with CompareCommandSetGuid, these are the two groups CommandRegistry keys its
  /// commands by.
  /// </summary>
  public static readonly Guid MainCommandSetGuid = new Guid("C827825B-AE37-4184-9574-ECF3BFCD557E");

  /// <summary>
  /// Stamped onto embedded frames by CompareEditorHost through SetFrameTypeGuid.
  /// </summary>
  public static readonly Guid EditorFrameGuid = new Guid("AE4B826C-CF45-48f9-8D73-A46298B25048");

  public static readonly Guid ToolbarCommandSetGuid = new Guid("46721DF0-F1F3-464F-B843-8F97B69BD27C");

  public static readonly Guid CompareCommandSetGuid = new Guid("00512941-57AE-49BB-B000-9B95D7AF6004");

  public static readonly Guid MenuCommandSetGuid = new Guid("9E393DF9-4F4D-4249-B2F1-5759A9A5618C");

  public static readonly Guid OptionsPageGuid = new Guid("BC8574A8-99BC-41FF-87E6-1C6E9450CCD0");

  public static readonly Guid SelectionCommandSetGuid = new Guid("B4ACF288-3400-4CA9-BFD3-AE69FD07DD2E");

  public static readonly Guid ViewCommandSetGuid = new Guid("013122E4-621B-45D0-905D-28BDCBD20B6F");
}
