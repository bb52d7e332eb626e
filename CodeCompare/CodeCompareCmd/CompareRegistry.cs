/*
 * Reads and writes per-user settings under a registry Settings key, and finds the executables that
 * a comparison can be handed to. The setters for environment choice and binary quick compare write
 * only when the value changes, then send an IPC command to each active listener so running
 * instances pick up the change. The VS host lookups cache their ProcessStartInfo in static fields
 * after the first success; a failed lookup is not cached, so it runs again on the next call. The
 * update check compares the version recorded under InstallInfo with this application's product
 * version. The properties near the end are thin wrappers over these methods.
 */
using System;
using System.Linq;
using Devart.Common;
using Devart.Common.Ipc;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;
using Devart.CodeCompare;
using System.IO;
using Devart.CodeCompare.Ipc;

namespace CodeCompareCmd
{
  internal static class CompareRegistry
  {
    /// <summary>
    /// Caches the start info for the VS-integrated comparer once an instance with the executable is
    /// found; it stays null until then.
    /// </summary>
    private static System.Diagnostics.ProcessStartInfo CompForVScmdParams;
    /// <summary>
    /// Caches the start info for the 2017 package executable; it stays null while that file is
    /// missing.
    /// </summary>
    private static System.Diagnostics.ProcessStartInfo putCompForVs2017;

    private static readonly string RunParamsSubKey = ProductPaths.RegistryKey + @"\InstallInfo";
    private static readonly string EnvTypeChoiceSubKey = ProductPaths.RegistryKey + @"\Settings";

    /// <summary>
    /// Gets user preferences for environment selection.
    /// </summary>
    public static Devart.CodeCompare.Ipc.EnvironmentChoiceBehavior GetEnvironmentChoiceBehavior()
    {
      // This is the result when the key or the value is absent.
      var EnvTypeChoice = Devart.CodeCompare.Ipc.EnvironmentChoiceBehavior.PromptVSOrSeveral;

      using (RegistryKey RK = Registry.CurrentUser.OpenSubKey(EnvTypeChoiceSubKey, false))
      {
          if (RK != null)
          {
              // The stored value must be an integer; unboxing a value of another type, such as a
              // string, throws InvalidCastException.
              EnvTypeChoice = (Devart.CodeCompare.Ipc.EnvironmentChoiceBehavior)(int)RK.GetValue("LC_EnvironmentChoiceBehavior", (int)EnvTypeChoice);
          }
      }
      return EnvTypeChoice;
    }

    public static void SetEnvironmentChoiceBehavior(Devart.CodeCompare.Ipc.EnvironmentChoiceBehavior EnvTypeChoice)
    {
        // An unchanged choice causes neither a registry write nor a broadcast.
        if (GetEnvironmentChoiceBehavior() != EnvTypeChoice)
        {
          // This opens an existing key only; if the key is missing, nothing is stored, but
          // listeners are still notified.
          using (RegistryKey RK = Registry.CurrentUser.OpenSubKey(EnvTypeChoiceSubKey, true))
          {
            if (RK != null)
            {
                RK.SetValue("LC_EnvironmentChoiceBehavior", (int)EnvTypeChoice);
            }
          }
          foreach (PipeIdentifier PI in Devart.CodeCompare.Ipc.IPCService.Instance.GetActiveListeners())
          {
            // Listeners are notified one at a time, each with a 5000 ms timeout, so a slow
            // listener delays the rest.
            Devart.CodeCompare.Ipc.IPCService.Instance.Send(PI, new IpcCommand(IpcCommandType.RecommendedEnvSet), 5000);
          }
        }
    }

    /// <summary>
    /// Gets last sessionGUID from user registry.
    /// </summary>
    public static Guid GetLastSessionGUID()
    {
      Guid LastSessionGUID = Guid.Empty;
      // The using statement has no braces, so the key stays open through the following if block.
      using (RegistryKey RK = Registry.CurrentUser.OpenSubKey(EnvTypeChoiceSubKey, false))
      if (RK != null)
      {
          // The stored text is parsed as a GUID, and malformed text throws FormatException; a
          // missing value falls back to Guid.Empty's own string, which parses back to Empty.
          LastSessionGUID = new Guid((RK.GetValue("LC_LastSessionGUID", LastSessionGUID.ToString()).ToString()));
      }

      return LastSessionGUID;
    }

    /// <summary>
    /// Sets last sessionGUID in user registry.
    /// </summary>
    public static void SetLastSessionGUID(Guid sessionGuid)
    {
      using (RegistryKey RK = Registry.CurrentUser.OpenSubKey(EnvTypeChoiceSubKey, true))
      if (RK != null)
      {
          RK.SetValue("LC_LastSessionGUID", sessionGuid.ToString());
      }
    }

    public static bool GetUseBinaryQuickCompareFlag()
    {
      using (RegistryKey RK = Registry.CurrentUser.OpenSubKey(EnvTypeChoiceSubKey, false))
      {
        // A missing key gives false, but a missing value inside an existing key gives true. A bool
        // written by SetValue is stored as the text "True" or "False", which Boolean.Parse
        // accepts.
        if (RK != null && Boolean.Parse(RK.GetValue("LC_UseBinaryQuickCompare", true).ToString()))
        {
          return true;
        }
      }

      return false;
    }

    public static void SetUseBinaryQuickCompareFlag(bool ol_Val)
    {
        // When the key is absent the getter reports false, so setting false does nothing, and
        // setting true only broadcasts.
        if (GetUseBinaryQuickCompareFlag() != ol_Val)
        {
          using (RegistryKey RK = Registry.CurrentUser.OpenSubKey(EnvTypeChoiceSubKey, true))
          {
            if (RK != null)
            {
                RK.SetValue("LC_UseBinaryQuickCompare", ol_Val);
            }
          }

          foreach (PipeIdentifier PI in Devart.CodeCompare.Ipc.IPCService.Instance.GetActiveListeners())
          {
            Devart.CodeCompare.Ipc.IPCService.Instance.Send(PI, new IpcCommand(IpcCommandType.UseBinaryQuickComparisonBeforeOpen), 5000);
          }
        }
    }


    public static bool IsCompForVSInstalled()
    {
      return GetVSFolderAndParamsVersion() != null; 
    }

    public static bool IsCompForVSPackageInstalled()
    {
      return GetVSPackagePutter7Params() != null;
    }
 
    /// <summary>
    /// Gets parameters for lauching CompareForVs2017 with put7 file parameter.
    /// </summary>
    public static System.Diagnostics.ProcessStartInfo GetVSPackagePutter7Params()
    {
      // The lookup repeats on every call until the executable exists.
      if (putCompForVs2017 == null)
      {
        string CompForVsPath = String.Empty;

        CompForVsPath = RegistryHelper.GetHKLM64StringValue(@"SOFTWARE\Devart\CodeCompareForVS2017\x86\Component\Setup", "Path");

        CompForVsPath = System.IO.Path.Combine(CompForVsPath, @"Bin\CompareForVS2017.exe");

        if (File.Exists(CompForVsPath))
        {
          putCompForVs2017 = new ProcessStartInfo(CompForVsPath, String.Empty);
        }
      }
      return putCompForVs2017;
    }

    /// <summary>
    /// Gets parameters for lauching CompareForVisualStudio.
    /// </summary>
    public static System.Diagnostics.ProcessStartInfo GetVSFolderAndParamsVersion()
    {
      if (CompForVScmdParams == null)
      {
        string InstallFolder = String.Empty;
        bool IsRunParamVersionSetted;
        string RunParams = String.Empty;

        IsRunParamVersionSetted = false;
        // Instances are tried newest version first; the first one whose install folder holds the
        // executable wins.
        foreach (var instance in VsInstance.GetAllInstances(false, true).OrderByDescending(a => a.Version).ToList())
        {
          IsRunParamVersionSetted = SetCFVSExeAndVersionParam(instance, out RunParams);
          if (IsRunParamVersionSetted)
          {
            InstallFolder = instance.InstallDir;
            break;
          }
        }

        // Both values come from the winning instance, so the start info is built only when a match
        // was found.
        if (IsRunParamVersionSetted && !String.IsNullOrEmpty(InstallFolder) && !String.IsNullOrEmpty(RunParams))
        {
          CompForVScmdParams = new ProcessStartInfo(System.IO.Path.Combine(InstallFolder, @"Common7\IDE\CompareForVisualStudio.exe"), RunParams);
        }
      }
      return CompForVScmdParams;
    }

    public static bool IsMSVSCompForUpdateRequire()
    {
      RegistryKey RK;
      string UpdateVer, ActualPackVer;
      System.Version UpdateVersion, ActualPackVersion;

      string ResultObject = String.Empty;
      UpdateVer = String.Empty;
      ActualPackVer = String.Empty;
      // Both LC_IsInstalled and LC_Version must be non-empty for an update to be considered.
      RK = Registry.CurrentUser.OpenSubKey(RunParamsSubKey, false);
      try
      {
        if (RK != null)
        {
          ResultObject = RK.GetValue("LC_IsInstalled", string.Empty).ToString();
          UpdateVer = RK.GetValue("LC_Version", string.Empty).ToString();
        }
      }
      finally
      {
        RK?.Dispose();
      }

      if (!String.IsNullOrEmpty(ResultObject) && !String.IsNullOrEmpty(UpdateVer))
      {
        // Version text that is not well formed throws here.
        UpdateVersion = new System.Version(UpdateVer);
        ActualPackVersion = new System.Version(Application.ProductVersion);
        return ((UpdateVersion.Major != ActualPackVersion.Major) || (UpdateVersion.Minor != ActualPackVersion.Minor) || (UpdateVersion.Build != ActualPackVersion.Build));
      }
      else
        return false;
    }

    /// <summary>
    ///  Checks whether "CompareForVisualStudio.exe" exists in the given Visual Studio instance and sets the run parameters.
    /// </summary>
    private static bool SetCFVSExeAndVersionParam(VsInstance instance, out string RunParams)
    {
      // Left null when the executable is missing, which makes the caller skip this instance.
      RunParams = null;
      if (!String.IsNullOrEmpty(instance.InstallDir) && File.Exists(System.IO.Path.Combine(instance.InstallDir, @"Common7\IDE\CompareForVisualStudio.exe")))
      {
        // The argument string is fixed; it does not depend on the instance's version.
        RunParams = "5";
        return true;
      }
      else
      {
        return false;
      }
    }

    private const string AllowAutoModeValue = "LC_AllowAutoMode";
    private const string AllowStandaloneExistingWindowValue = "LC_AllowStandaloneExistingWindow";
    private const string AskConfirmationValue = "LC_AskConfirmationWhenComparingMoreThan10MB";

    public static Devart.CodeCompare.Ipc.EnvironmentChoiceBehavior EnvironmentChoiceBehavior
    {
      get { return GetEnvironmentChoiceBehavior(); }
      set { SetEnvironmentChoiceBehavior(value); }
    }

    /// <summary>
    /// The environment used last (the session GUID of its pipe).
    /// </summary>
    public static Guid RecentUsedId
    {
      get { return GetLastSessionGUID(); }
      set { SetLastSessionGUID(value); }
    }

    public static ProcessStartInfo VSStartInfo
    {
      get { return GetVSFolderAndParamsVersion(); }
    }

    /// <summary>
    /// The comparison app beside the launcher, or null when it is not there.
    /// </summary>
    public static ProcessStartInfo StandaloneStartInfo
    {
      get
      {
        // The path is resolved next to this assembly, and a new start info is created on every
        // read without caching.
        string appPath = Path.Combine(Path.GetDirectoryName(typeof(CompareRegistry).Assembly.Location), "CodeCompare.exe");
        return File.Exists(appPath) ? new ProcessStartInfo(appPath) { UseShellExecute = false } : null;
      }
    }

    public static bool HostExeIsOutdated
    {
      get { return IsMSVSCompForUpdateRequire(); }
    }

    /// <summary>
    /// Whether "-ENV AUTO" may pick either environment (else it asks for Visual Studio); on unless stored off.
    /// </summary>
    public static bool GetAllowAutoMode()
    {
      return GetSettingsFlag(AllowAutoModeValue, true);
    }

    /// <summary>
    /// Whether "-ENV STANDALONE" may use a standalone window that is already open; on unless stored off.
    /// </summary>
    public static bool GetAllowStandaloneExistingWindow()
    {
      return GetSettingsFlag(AllowStandaloneExistingWindowValue, true);
    }

    /// <summary>
    /// Whether to ask before comparing identical files or files over 10 MB; on unless stored off.
    /// </summary>
    public static bool AskConfirmationWhenComparingMoreThan10MB()
    {
      return GetSettingsFlag(AskConfirmationValue, true);
    }

    public static void SetAskConfirmationWhenComparingMoreThan10MB(bool value)
    {
      // Unlike the other setters, this creates the key when it is missing, and it stores the flag
      // as text without checking for a change or notifying listeners.
      using (RegistryKey RK = Registry.CurrentUser.CreateSubKey(EnvTypeChoiceSubKey))
        RK.SetValue(AskConfirmationValue, value.ToString());
    }

    private static bool GetSettingsFlag(string valueName, bool defaultValue)
    {
      using (RegistryKey RK = Registry.CurrentUser.OpenSubKey(EnvTypeChoiceSubKey, false))
      {
        bool value;
        // A missing value becomes an empty string, which fails to parse and yields the default. A
        // value stored as an integer such as 1 also gives the default, because only "True" or
        // "False" parse.
        if (RK != null && Boolean.TryParse(Convert.ToString(RK.GetValue(valueName)), out value))
          return value;
      }
      return defaultValue;
    }
  }
}
