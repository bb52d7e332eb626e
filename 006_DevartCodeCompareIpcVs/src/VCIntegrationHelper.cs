/*
 * Keeps per-user Visual Studio registry entries in line with paths read from the 64-bit local
 * machine hive. CheckIntegrations builds a version string, reads the tool path and resource
 * folder, and compares the tool path with a per-version value under the user's VisualStudio key.
 * Only when that value differs does it store the new path and then run the settings and custom
 * tool checks. Each check either registers entries that point into the resource folder or removes
 * existing entries, depending on whether the vsOptions value names it.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Devart.Common;
using Devart.CodeCompare.Vs;

namespace Devart.CodeCompare.Ipc.Vs
{
  public static class VCIntegrationHelper
  {
    public static void CheckIntegrations()
    {
      string vsVersion = GetVsVersion();
      string toolPath = RegistryHelper.GetHKLM64StringValue(@"Software\Devart\CodeCompare\", @"vsTool");
      string vsoptFold = RegistryHelper.GetHKLM64StringValue(@"Software\Devart\CodeCompare\", @"vsTool_resources");

      // Any missing value, including a null version when the instance id cannot be found, skips
      // all registry work.
      if (string.IsNullOrEmpty(vsVersion) || string.IsNullOrEmpty(toolPath) || string.IsNullOrEmpty(vsoptFold))
        return;

      using (RegistryKey rKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\VisualStudio\", true))
      {
        if (rKey == null)
          return;

        string keyName = @"AddIns_Package_f166fe7b79a2450a92d87339424328d7_" + vsVersion;
        // The comparison ignores case, so a stored path that differs only in case does not trigger
        // the rewrite; an absent value reads as null and does trigger it.
        if (!string.Equals(rKey.GetValue(keyName) as string, toolPath, StringComparison.InvariantCultureIgnoreCase))
        {
          rKey.SetValue(keyName, toolPath);
          CheckAndRewriteSettings(vsVersion, vsoptFold);
          CheckAndRewriteCustomTool(vsVersion, vsoptFold);
        }
      }
    }

    private static string GetVsVersion()
    {
      int majorVersion = VsUtils.GetVSVersion();
      string version = majorVersion.ToString() + ".0";
      // Example: major version 16 with instance id X gives "16.0_X"; major version 14 gives "14.0"
      // and no instance id is looked up.
      if (majorVersion >= 15)
      {
        string id = VsInstance.GetCurrentVsInstanceId();
        if (string.IsNullOrEmpty(id))
          return null;

        version = version + "_" + id;
      }

      return version;
    }

    private static void CheckAndRewriteSettings(string vsVersion, string vsOptFolder)
    {
      string registryPath = @"Software\Microsoft\VisualStudio\" + vsVersion;
      // When vsOptions names Settings, the package entries are written unless they already point
      // at the folder's CCIpcPlugin.dll; otherwise, entries whose path merely contains
      // CCIpcPlugin.dll are deleted.
      if (NeedToUninstallSettings(@"Settings"))
      {
        if (!CheckSettings(registryPath, Path.Combine(vsOptFolder, "CCIpcPlugin.dll")))
        {
          UninstallSettings(vsOptFolder, registryPath);
          return;
        }
      }
      else if (CheckSettings(registryPath, @"CCIpcPlugin.dll"))
      {
        UnregisterSettings(registryPath);
      }
    }

    private static void UninstallSettings(string vsoptFold, string vsRegKey)
    {
      string rKey = $@"HKEY_CURRENT_USER\{vsRegKey}\Configuration";
      Registry.SetValue(rKey, @"InprocServer32", Path.Combine(vsoptFold, "settings.ini"));
      Registry.SetValue(rKey, @"DisplayName", @"Code Compare");

      // The doubled braces in the interpolated string produce literal braces around the package
      // GUID.
      string rKey2 = $@"HKEY_CURRENT_USER\{vsRegKey}\Packages\{{7C2F9D52-070C-4B70-BE5F-AC7C459D512B}}";
      Registry.SetValue(rKey2, @"InprocServer32", Path.Combine(vsoptFold, "CCIpcPlugin.dll"));
      Registry.SetValue(rKey2, @"DisplayName", @"Devart Code Compare IPC plugin for Visual Studio");
    }

    private static bool CheckSettings(string vsRegKey, string vsoptFold)
    {
      // Combining with an empty string leaves the key name unchanged.
      string settings = Registry.GetValue(Path.Combine($@"HKEY_CURRENT_USER\{vsRegKey}\Packages\{{7C2F9D52-070C-4B70-BE5F-AC7C459D512B}}", @""), @"InprocServer32", null) as string;
      // This is a case-insensitive substring test, so any stored path containing the argument
      // counts as a match; callers pass either a full dll path or just the file name.
      return !string.IsNullOrEmpty(settings) && !(settings.IndexOf(vsoptFold, StringComparison.InvariantCultureIgnoreCase) < 0);
    }

    private static void UnregisterSettings(string vsRegKey)
    {
      string rKey = $@"{vsRegKey}\Packages\";
      using (RegistryKey rKey2 = Registry.CurrentUser.OpenSubKey(rKey, true))
      {
        if (rKey2 != null)
          rKey2.DeleteSubKeyTree(@"{7C2F9D52-070C-4B70-BE5F-AC7C459D512B}");
      }
    }

    private static void CheckAndRewriteCustomTool(string vsVersion, string vsOptFolder)
    {
      // The same split as the settings check: register when vsOptions names CustomTool, otherwise
      // remove values that point at settings.ini.
      if (NeedToUninstallSettings(@"CustomTool"))
      {
        string rKey = $@"Software\Microsoft\VisualStudio\{vsVersion}\{{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}}\{{FAE04EC1-301F-11D3-BF4B-00C04F79EFBC}}";
        using (RegistryKey rKey2 = Registry.CurrentUser.OpenSubKey(rKey, true))
        {
          // If the key does not exist, rKey2 is null and CheckCustomTool returns false, so
          // InstallCustomTool runs; Registry.SetValue creates the missing key.
          if (!CheckCustomTool(rKey2, Path.Combine(vsOptFolder, "settings.ini")))
            InstallCustomTool(vsOptFolder, rKey);
        }
      }
      else
      {
        string rKey = $@"Software\Microsoft\VisualStudio\{vsVersion}\{{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}}\{{FAE04EC1-301F-11D3-BF4B-00C04F79EFBC}}";
        using (RegistryKey rKey2 = Registry.CurrentUser.OpenSubKey(rKey, true))
        {
          // CheckCustomTool returns false for a null key, so rKey2 is only used here when the key
          // was actually opened.
          if (CheckCustomTool(rKey2, "settings.ini"))
          {
            rKey2.DeleteValue(@"CodeBase", throwOnMissingValue: false);
            rKey2.DeleteValue(@"InprocServer32", throwOnMissingValue: false);
          }
        }
      }
    }

    private static bool CheckCustomTool(RegistryKey rKey, string vsOptFolder)
    {
      if (rKey == null)
        return false;

      string valueFromReg = rKey.GetValue(@"CodeBase") as string;
      return !string.IsNullOrEmpty(valueFromReg) && !(valueFromReg.IndexOf(vsOptFolder, StringComparison.InvariantCultureIgnoreCase) < 0);
    }

    private static void InstallCustomTool(string vsoptFold, string rKey)
    {
      // Registry.SetValue needs a full key name, so the current user hive root is prefixed to the
      // relative rKey, which already starts with the VisualStudio path.
      rKey = Path.Combine(@"HKEY_CURRENT_USER\", rKey);
      // CodeBase is stored as a file URI to settings.ini, while InprocServer32 gets the plain dll
      // path.
      string key = $@"file:///{Path.Combine(vsoptFold, "settings.ini")}";
      Registry.SetValue(rKey, @"CodeBase", key);
      string value = $@"{Path.Combine(vsoptFold, "CCIpcPlugin.dll")}";
      Registry.SetValue(rKey, @"InprocServer32", value);
    }

    private static bool NeedToUninstallSettings(string valueName)
    {
      string path = RegistryHelper.GetHKLM64StringValue(@"Software\Devart\CodeCompare\", @"vsOptions");
      // The case-insensitive substring test lets one vsOptions string name both Settings and
      // CustomTool; an absent value means neither is named.
      return !string.IsNullOrEmpty(path) && path.IndexOf(valueName, StringComparison.InvariantCultureIgnoreCase) >= 0;
    }
  }
}
