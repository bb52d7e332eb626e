/*
 * Asks a web service whether a newer product version exists and reports the answer in an updater
 * window. StartUpdateCheck decides whether to check, using the session flag OnceChecked, the
 * AutoUpdateCheck setting and the last-check time kept under the current user's registry key. It
 * then starts a background STA thread running AsyncRequestUpdate. That thread queries the service
 * up to twice through NewVersionSearch, whose reply FindVersion and ParseStringToVersion turn into
 * a Version. It hands the outcome to InvokeMainThread, which records the check time and shows the
 * window.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Net;
using System.Windows.Threading;
using Microsoft.Win32;
using Devart.CodeCompare;
using Devart.CodeCompare.Common;
using Devart.Common;
using Devart.CodeCompare.Diagnostics;
using Devart.CodeCompare.Vs;
using Devart.CodeCompare.Commands;
using Devart.Common.Localization;
using Devart.Common.Diagnostics;
using System.Windows;
using Devart.Common.Global;
using Devart.Common.Licensing;
using Devart.FileCompare;
using Devart.Shell.Compare;

/// <summary>
/// Checks for product updates in the background and shows the updater window.
/// Unless forced, the check is made once per session and not more often than once a week.
/// </summary>
internal static class UpdateChecker
{
  /// <summary>
  /// Holds the running check. A new check aborts it before starting another, and the UI callback
  /// resets it to null when it finishes.
  /// </summary>
  private static Thread CheckUpdateThread = null;

  /// <summary>
  /// Set before any of the later exits in StartUpdateCheck, so a non-forced check is attempted at
  /// most once per session even if it stops early.
  /// </summary>
  private static bool OnceChecked = false; // messages should be shown once

  // Auto Check for Updates. Default - enabled.
  public static bool AutoUpdateCheck
  {
    // A missing value means enabled. A stored value that bool.TryParse rejects sets result to
    // false, so an unreadable setting disables the check.
    get
    {
      bool result = true;
      object value = ReadRegistryValue(ProductPaths.RegistryKey, @"AutoUpdateCheck");
      if (value!=null)
      {
        bool.TryParse(value.ToString(), out result);
      }
      return result;
    }
    // The bool is handed to the registry as an object and read back through its text, which the
    // getter parses.
    set { WriteRegistryValue(ProductPaths.RegistryKey, "AutoUpdateCheck", value); }
  }

  private static DateTime GetLastUpdateCheck()
  {
    // MinValue stands for never checked, so a missing or unparsable timestamp makes the seven-day
    // test in StartUpdateCheck pass.
    DateTime result = DateTime.MinValue;
    object value = ReadRegistryValue(ProductPaths.RegistryKey + @"\Check", "LastUpdateCheck");
    if (value != null)
    {
      DateTime.TryParse(value.ToString(), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out result);
    }
    return result;
  }

  private static void SetLastUpdateCheck(DateTime lastCheck)
  {
    // Written with a fixed pattern and the invariant culture so GetLastUpdateCheck parses it
    // regardless of the user's locale; FFFFFFF drops trailing zero fractions.
    WriteRegistryValue(ProductPaths.RegistryKey + @"\Check", "LastUpdateCheck", lastCheck.ToString("yyyy'-'MM'-'dd' 'HH':'mm':'ss'.'FFFFFFF", System.Globalization.CultureInfo.InvariantCulture));
  }

  public static void CheckForUpdates()
  {
    // The non-forced path, so the session, setting and interval limits all apply.
    StartUpdateCheck(false);
  }

  //makes request on updates. If update available - updater window will appear
  public static void StartUpdateCheck(bool force)
  {
    // force bypasses OnceChecked, AutoUpdateCheck and the interval; the missing-product-info exit
    // still applies.
    if (!force && (OnceChecked || !AutoUpdateCheck))
      return;
    OnceChecked = true;

    IProductInfo info = GlobalServices.ProductInfo;
    if (info == null)
      return;


    // Aborted before the interval test, so even a call that then returns early stops an earlier
    // check.
    if (CheckUpdateThread != null)
    {
      CheckUpdateThread.Abort();
      CheckUpdateThread = null;
    }
    try
    {
      // A check 7.0 days ago gives TotalDays 7.0 and is skipped, while 7.5 days goes ahead. With
      // no stored time the gap from MinValue is huge, so the check runs.
      if (!force && (DateTime.Now - GetLastUpdateCheck()).TotalDays <= 7)
        return;
      CheckUpdateThread = new Thread(new ParameterizedThreadStart(AsyncRequestUpdate));
      CheckUpdateThread.SetApartmentState(ApartmentState.STA);
      CheckUpdateThread.Name = "Check For Updates";
      // Background thread, so it does not keep the process alive.
      CheckUpdateThread.IsBackground = true;
      UpdateRequest request = new UpdateRequest();
      request.SetProductInfo(info);
      request.SetForced(force);
      CheckUpdateThread.Start(request);
    }
    catch (Exception e)
    {
      VsOperationFailedProvider.HandleException(e);
    }
  }

  /// <summary>
  /// Runs on the check thread. It first queries with VersionInfo=0, and only if that finds nothing
  /// queries again with VersionInfo=1, marking the second result as the fallback source. A found
  /// version is always shown; with none found, the window is shown only for a forced check. Any
  /// exception, including a download failure, is forwarded with showWindow equal to the forced
  /// flag.
  /// </summary>
  private static void AsyncRequestUpdate(object parameters)
  {
    UpdateRequest parameterObj = parameters as UpdateRequest;
    try
    {
      // A missing request or missing product info is raised as an exception so the catch below
      // forwards it to the UI callback.
      if (parameterObj == null || parameterObj.GetProductInfo() == null)
        throw new ArgumentException("Product information is invalid.");

      bool isFromServer = false;
      Version newVersion = NewVersionSearch(parameterObj, false, parameterObj.GetProductInfo().Version);
      if (newVersion == null)
      {
        isFromServer = true;
        newVersion = NewVersionSearch(parameterObj, true, parameterObj.GetProductInfo().Version);
      }

      if (newVersion != null)
        InvokeMainThread(parameterObj, newVersion, isFromServer, true, null);
      else
        if(parameterObj.IsForced())
          InvokeMainThread(parameterObj, null, false, true, null);
        else
          InvokeMainThread(parameterObj, null, false, false, null);
    }
    catch (Exception e)
    {
      // parameterObj can be null here, in which case the forced flag becomes false.
      InvokeMainThread(parameterObj, null, false, Convert.ToBoolean(parameterObj != null && parameterObj.IsForced()), e);        
    }
  }

  /// <summary>
  /// Builds the query string, downloads the reply synchronously and returns the newer version it
  /// names, or null. Download errors such as WebException are not caught here and propagate to
  /// AsyncRequestUpdate.
  /// </summary>
  private static Version NewVersionSearch(UpdateRequest parameters, bool isFromServer, Version currentProductVersion)
  {
    WebClient client = null;
    string updatesFile;
    CodeCompareProductInfo info = GlobalServices.ProductInfo as CodeCompareProductInfo;
    string versionNum = @"";
    // ProductInfo is either "&VSEdition=Standalone" for the standalone edition or the Visual
    // Studio version number.
    if (string.Equals(VsUtils.GetVSEdition(), "Standalone", StringComparison.InvariantCultureIgnoreCase))
      versionNum += "&VSEdition=Standalone";
    else
      versionNum += VsUtils.GetVSVersion().ToString();

    StringBuilder url = new StringBuilder(@"http://updates.example/updates/updates.php?");
    // TrialVersion is always sent with an empty value; the license state goes in FullVersion.
    url.Append(@"TrialVersion="); // Trial or Full version

    url.Append(@"&VersionString=" + info.GetString(ProductInfoString.VersionString));
    url.Append(@"&VersionInfo=" + (isFromServer ? @"1" : @"0"));
    // Resolved resource strings are appended verbatim as fixed parts of the query.
    url.Append(ResourceStrings.ResolveString(-971267088));
    url.Append(@"&FreeLicense=" + info.GetString(ProductInfoString.FreeLicense));
    // FullVersion is 0 for a trial license and 1 for any other license type.
    url.Append(@"&FullVersion=" + ((info.CurrentLicense.LicenseType == LicenseType.Trial) ? @"0" : @"1"));
    url.Append(ResourceStrings.ResolveString(-971267194));
    url.Append(@"&CoreVersion=" + info.Version.ToString());
    // GetUserId may create and store a new ID on first use.
    url.Append(@"&RequestID=" + parameters.GetUserId());
    url.Append(@"&ProductInfo=" + versionNum);
    
    client = new WebClient();
    try
    {
      updatesFile = client.DownloadString(new Uri(url.ToString()));
    }
    finally
    {
      client.Dispose();
    }

    Version found = null;
    if (!string.IsNullOrEmpty(updatesFile))
      found = FindVersion(updatesFile);

    if (found != null && found <= currentProductVersion && !info.AlwaysShowUpdate)
      found = null;

    return found;
  }

  /// <summary>
  /// searches updates version string in an incoming string
  /// </summary>
  private static Version FindVersion(string request)
  {
    // The reply is ';'-separated: a status after a two-character prefix, then a version after
    // "V=". For a reply such as "S=0;V=5.2.1", the status is 0 and "5.2.1" is parsed. Fewer than
    // two parts, a nonzero status or a version parse error gives null.
    string[] lines = request.Split(new char[] { ';' });

    if (lines.Length >= 2)
    {
      int status = -1;

      try
      {
        // Only FormatException is caught here. Other errors from this parse, such as a first part
        // shorter than two characters or a number too large for int, propagate to
        // AsyncRequestUpdate.
        status = Convert.ToInt32(lines[0].Substring(2));
      }
      catch (FormatException)
      {
        // return null at the end of the method
      }

      // Code 0 (success) is processed separately
      if (status == 0)
      {
        string strVersion = lines[1];
        try
        {
          // parse new version
          return ParseStringToVersion(strVersion.Substring(2)); // remove leading "V="
        }
        catch
        {
          // return null
        }
      }
    }

    return null;
  }

  /// <summary>
  /// Hands an UpdateResult to SafeInvoker together with a lambda that uses the main window. With no
  /// main window the lambda returns before its try block, so the check time is not recorded and
  /// CheckUpdateThread is not cleared.
  /// </summary>
  private static void InvokeMainThread(UpdateRequest parameters, Version newVersion, bool isFromServer, bool showWindow, Exception e)
  {
    // capture parameters
    bool copyShowWindow = showWindow;
    // Local copies captured by the lambda.
    Exception copyE = e;

    SafeInvoker.Invoke(new Action<UpdateResult>((UpdateResult updateResult) =>
    {
      Window mainWindow = System.Windows.Application.Current.MainWindow;
      if (mainWindow == null)
        return;
      try
      {
        // Recorded before any window is shown and even when the check failed, so the next
        // non-forced check waits another seven days.
        SetLastUpdateCheck(DateTime.Now);
        if (copyE != null)
        {
          // A WebException is shown as a message in the updater window, but only when showWindow
          // is set. Any other exception goes to the shared handler whatever the flag.
          if (copyE is WebException)
          {
            if (copyShowWindow)
              (new UpdaterWindow(mainWindow, copyE.Message)).ShowDialog();
          }
          else
            VsOperationFailedProvider.HandleException(copyE);
        }
        else
          if (copyShowWindow)
          {
            // A null version means no update was found, and the fallback flag is passed only when
            // a version exists. Confirming the dialog with a version present opens the resource
            // link.
            bool? result = (new UpdaterWindow(mainWindow, updateResult.GetVersion(), updateResult.GetVersion() != null && updateResult.IsFallback())).ShowDialog();
            if (updateResult.GetVersion() != null && result.HasValue && result.Value)
              MiscUtils.OpenLink(ResourceKeys.ResourceKeyFive);
          }
      }
      catch (Exception exception)
      {
        VsOperationFailedProvider.HandleException(exception);
      }
      finally { CheckUpdateThread = null; }
    }), new object[] { new UpdateResult(newVersion, isFromServer, copyShowWindow, copyE) });
  }

  /// <summary>
  /// Parses string and converts it into the Version.
  /// </summary>
  /// <param name="strVer">String version in format "1.0.0.0".</param>
  /// <returns>Parsed version. String should contain from 1 to 3 dots.</returns>
  private static Version ParseStringToVersion(string strVer)
  {
    if (string.IsNullOrEmpty(strVer))
      throw new ArgumentNullException("Invalid version string.");

    int i, j, k;
    int major = 0;
    int minor = 0;
    int build = 0;
    int revision = 0;

    // j marks the end of the major part and then the start of minor; i and k play the same role
    // for the build and revision parts.
    j = strVer.IndexOf('.', 0);
    if (j == -1)
      throw new ArgumentException("String deos not seems to be a version. ");

    major = int.Parse(strVer.Substring(0, j));

    j++;

    i = strVer.IndexOf('.', j);
    minor = int.Parse(strVer.Substring(j, i != -1 ? i - j : strVer.Length - j));

    if (i != -1)
    {
      i++;

      k = strVer.IndexOf('.', i);
      build = int.Parse(strVer.Substring(i, k != -1 ? k - i : strVer.Length - i));

      if (k != -1)
      {
        k++;

        // This means that number of dots in version is more than 3.
        if (strVer.IndexOf('.', k) != -1)
          throw new ArgumentException("String deos not seems to be a version. ");

        // The revision takes the rest of the string after the third dot.
        revision = int.Parse(strVer.Substring(k));
      }
    }

    Version result = new Version(major, minor, build, revision);
    return result;
  }

  /// <summary>
  /// Opens the key read-only and creates it when missing, so even a read can leave an empty key
  /// behind; any error yields null.
  /// </summary>
  private static object ReadRegistryValue(string keyName, string valueName)
  {
    RegistryKey key = null;
    try
    {
      key = Registry.CurrentUser.OpenSubKey(keyName, false);

      if (key == null)
        key = Registry.CurrentUser.CreateSubKey(keyName);

      return key.GetValue(valueName);
    }
    catch { return null; }
    finally
    {
      if (key != null)
        key.Close();
    }
  }

  /// <summary>
  /// Opens the key writable or creates it. Errors are ignored, so a failed write leaves the
  /// previous value in place.
  /// </summary>
  private static void WriteRegistryValue(string keyName, string valueName, object value)
  {
    RegistryKey key = null;
    try
    {
      key = Registry.CurrentUser.OpenSubKey(keyName, true);
      if (key == null)
        key = Registry.CurrentUser.CreateSubKey(keyName);
      key.SetValue(valueName, value);
    }
    catch { }
    finally
    {
      if (key != null)
        key.Close();
    }
  }

  /// <summary>
  /// Result of an update check passed to the UI thread.
  /// </summary>
  private sealed class UpdateResult
  {
    private Version version;
    private bool fallback;
    private bool shouldShow;
    private Exception error;

    /// <summary>
    /// Built once on the check thread and only read afterwards, since its setters are private.
    /// </summary>
    public UpdateResult(Version version, bool fallback, bool shouldShow, Exception error)
    {
      SetVersion(version);
      SetFallback(fallback);
      SetShouldShow(shouldShow);
      SetError(error);
    }

    public Version GetVersion()
    {
      return version;
    }

    private void SetVersion(Version value)
    {
      version = value;
    }

    public bool IsFallback()
    {
      return fallback;
    }

    private void SetFallback(bool value)
    {
      fallback = value;
    }

    public bool GetShouldShow()
    {
      return shouldShow;
    }

    private void SetShouldShow(bool value)
    {
      shouldShow = value;
    }

    public Exception GetError()
    {
      return error;
    }

    private void SetError(Exception value)
    {
      error = value;
    }
  }

  /// <summary>
  /// Parameters of an update check thread.
  /// </summary>
  private sealed class UpdateRequest
  {
    /// <summary>
    /// Cached per request, but every check builds a new request, so the registry is consulted on
    /// each check.
    /// </summary>
    private string userId;
    private IProductInfo productInfo;
    private bool forced;

    public IProductInfo GetProductInfo()
    {
      return productInfo;
    }

    public void SetProductInfo(IProductInfo value)
    {
      productInfo = value;
    }

    public bool IsForced()
    {
      return forced;
    }

    public void SetForced(bool value)
    {
      forced = value;
    }

    /// <summary>
    /// Uses the default value of the product key (null value name). When that is empty, a new GUID
    /// formatted with a resolved format string is created, cached and saved there, so later checks
    /// send the same ID.
    /// </summary>
    public string GetUserId()
    {
      if (string.IsNullOrEmpty(userId))
      {
        string storedId = ReadRegistryValue(ProductPaths.RegistryKey, null) as string;
        if (!string.IsNullOrEmpty(storedId))
          userId = storedId;
      }
      if (string.IsNullOrEmpty(userId))
        SaveUserId(userId = Guid.NewGuid().ToString(ResourceStrings.ResolveString(-971267357)));
      return userId;
    }

    private void SaveUserId(string value)
    {
      WriteRegistryValue(ProductPaths.RegistryKey, null, value);
    }
  }
}
