/*
 * Gives typed access to the launcher's localized strings. Each property looks up its key through
 * one ResourceManager that is built on first use, in Culture. When Culture is null the thread's
 * current UI culture is used, and a key missing from the resource yields null.
 */
using System.Globalization;
using System.Resources;

namespace CodeCompareCmd
{
  /// <summary>
  /// The launcher's texts, from the embedded resource CodeCompareCmd.LangResx.
  /// </summary>
  internal static class LangResx
  {
    /// <summary>
    /// Stays null until the first string is read.
    /// </summary>
    private static ResourceManager resourceManager;

    internal static ResourceManager ResourceManager
    {
      get
      {
        // The base name must match the embedded resource's name, or each lookup throws
        // MissingManifestResourceException.
        if (resourceManager == null)
          resourceManager = new ResourceManager("CodeCompareCmd.LangResx", typeof(LangResx).Assembly);
        return resourceManager;
      }
    }

    /// <summary>
    /// Setting this forces a language for every string below, and null leaves the choice to the
    /// thread's UI culture.
    /// </summary>
    internal static CultureInfo Culture { get; set; }

    /// <summary>
    /// Each property passes its own name as the key, so a new string needs a resource entry with
    /// exactly that key.
    /// </summary>
    internal static string AlarmHugeFiles
    {
      get { return ResourceManager.GetString("AlarmHugeFiles", Culture); }
    }

    internal static string ByThisComparisonWasUsingClipboard
    {
      get { return ResourceManager.GetString("ByThisComparisonWasUsingClipboard", Culture); }
    }

    internal static string CodeCompareDoNotResponding
    {
      get { return ResourceManager.GetString("CodeCompareDoNotResponding", Culture); }
    }

    internal static string CodeCompareIsUnableToProcessRequest
    {
      get { return ResourceManager.GetString("CodeCompareIsUnableToProcessRequest", Culture); }
    }

    internal static string CompareExecutorHelp
    {
      get { return ResourceManager.GetString("CompareExecutorHelp", Culture); }
    }

    internal static string ContinueComparison
    {
      get { return ResourceManager.GetString("ContinueComparison", Culture); }
    }

    internal static string FileSizeXLastModifiedY
    {
      get { return ResourceManager.GetString("FileSizeXLastModifiedY", Culture); }
    }

    internal static string FilesAreTheSame
    {
      get { return ResourceManager.GetString("FilesAreTheSame", Culture); }
    }

    internal static string FilesAreTheSameTitle
    {
      get { return ResourceManager.GetString("FilesAreTheSameTitle", Culture); }
    }

    internal static string FoldersAndFilesMustNotBeMixed
    {
      get { return ResourceManager.GetString("FoldersAndFilesMustNotBeMixed", Culture); }
    }

    internal static string NoTitle
    {
      get { return ResourceManager.GetString("NoTitle", Culture); }
    }

    internal static string PipeListenerTimeoutError
    {
      get { return ResourceManager.GetString("PipeListenerTimeoutError", Culture); }
    }

    internal static string SocketListenerTimeoutError
    {
      get { return ResourceManager.GetString("SocketListenerTimeoutError", Culture); }
    }

    internal static string TheFilesAreOver10MBChooseYesToLoadThemAnywayWarningThisMayTakeSomeTime
    {
      get { return ResourceManager.GetString("TheFilesAreOver10MBChooseYesToLoadThemAnywayWarningThisMayTakeSomeTime", Culture); }
    }

    internal static string X
    {
      get { return ResourceManager.GetString("X", Culture); }
    }

    internal static string YesTitle
    {
      get { return ResourceManager.GetString("YesTitle", Culture); }
    }
  }
}
