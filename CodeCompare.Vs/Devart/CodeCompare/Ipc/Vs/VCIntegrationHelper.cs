/*
 * Keeps the TFS and AnkhSVN diff and merge tool registry entries for the running Visual Studio
 * instance in line with the installer's selected components. CheckIntegrations runs the per-tool
 * checks once per installation for each Visual Studio version key. It does this by comparing the
 * installer's InstallDate with a value stored per version under the user's Code Compare key. For a
 * selected component, the entries are written when the compare command lacks the installed
 * CodeCompare.exe path. For an unselected one, they are removed when the command mentions
 * CodeCompare.exe at all.
 */
using Microsoft.Win32;
using System;
using System.IO;
using Devart.Common;
using Devart.CodeCompare.Vs;

namespace Devart.CodeCompare.Ipc.Vs
{
  public static class VCIntegrationHelper
  {
    /// <summary>
    /// Installer uninstall key, read through the 64-bit HKLM view for InstallDate, InstallLocation
    /// and the selected-components list.
    /// </summary>
    private const string InstallerRegistry = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\CodeCompare_is1";

    public static void CheckIntegrations()
    {
      string vsVersion = GetVsInstanceVersion();
      string installDate = RegistryHelper.GetHKLM64StringValue(InstallerRegistry, "InstallDate");
      string installLocation = RegistryHelper.GetHKLM64StringValue(InstallerRegistry, "InstallLocation");
      // If any value is missing, the method returns without recording anything, so the check is
      // tried again on the next load.
      if (string.IsNullOrEmpty(vsVersion) || string.IsNullOrEmpty(installDate) || string.IsNullOrEmpty(installLocation))
        return;

      using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Devart\\Code Compare", true))
      {
        if (key == null)
          return;

        string registryName = "VsExtensionInstallDate_" + vsVersion;
        var str = key.GetValue(registryName) as string;
        // The marker is written before the checks run, so if a check throws it is not retried
        // until the install date changes.
        bool necessityOfCheck = !string.Equals(str, installDate, StringComparison.InvariantCultureIgnoreCase);
        if (necessityOfCheck) {
            
            key.SetValue(registryName, installDate);
            CheckIntegrationToTfs(vsVersion, installLocation);
            CheckIntegrationToAnkhSvn(vsVersion, installLocation);
        }
  
      }
    }

    /// <summary>
    /// Builds the version key: version 14 gives "14.0", and version 16 with instance id X gives
    /// "16.0_X". From 15 on, a missing instance id returns null, which stops CheckIntegrations.
    /// </summary>
    private static string GetVsInstanceVersion()
    {
        int vsVer = VsUtils.GetVSVersion();
        string vsVersion = vsVer.ToString() + ".0";
        if (vsVer >= 15)
        {
            var vsInstanceId = VsInstance.GetCurrentVsInstanceId();
            if (string.IsNullOrEmpty(vsInstanceId))
                return null;

            vsVersion = vsVersion + "_" + vsInstanceId;
        }
        return vsVersion;
    }

    private static void CheckIntegrationToTfs(string vsVersion, string codeCompareInstallLocation)
    {
      string vsRegistryKey = @"Software\Microsoft\VisualStudio\" + vsVersion;
      if (IsInstallerComponentSelected("tfsintegration"))
      {
        // A match needs the full installed path, so a command pointing at another copy counts as
        // absent and is overwritten.
        bool needToClearIntegration = !TfsDiffContains(vsRegistryKey, Path.Combine(codeCompareInstallLocation, "CodeCompare.exe"));
        if (needToClearIntegration)
          AddIntegrationToTfs(codeCompareInstallLocation, vsRegistryKey);
      }
      else
      {
        // Removal matches only the file name, so a command pointing at any copy of Code Compare is
        // cleared.
        bool needToReset = TfsDiffContains(vsRegistryKey, "CodeCompare.exe");
        if (needToReset)
          DeleteIntegrationToTfs(vsRegistryKey);
      }
    }

    private static void AddIntegrationToTfs(string installLocation, string vsRegistryKey)
    {
      // The ".*" subkey covers all file extensions; Registry.SetValue creates missing keys, and
      // the % placeholders are left for TFS to fill.
      string diff = string.Format(@"HKEY_CURRENT_USER\{0}\TeamFoundation\SourceControl\DiffTools\.*\Compare", vsRegistryKey);
      Registry.SetValue(diff, "Command", Path.Combine(installLocation, "CodeCompare.exe"));
      Registry.SetValue(diff, "Arguments", @"/SC=TFS /W /T1=%6 /T2=%7 %1 %2");

      string merge = string.Format(@"HKEY_CURRENT_USER\{0}\TeamFoundation\SourceControl\DiffTools\.*\Merge", vsRegistryKey);
      Registry.SetValue(merge, "Command", Path.Combine(installLocation, "CodeMerge.exe"));
      Registry.SetValue(merge, "Arguments", @"/TF=%1 /MF=%2 /RF=%4 /BF=%3 /TT=%6 /MT=%7 /SC=TFS");
    }

    private static bool TfsDiffContains(string vsRegistryKey, string toolPath)
    {
        string registryPath = Path.Combine(string.Format(@"HKEY_CURRENT_USER\{0}\TeamFoundation\SourceControl\DiffTools\.*", vsRegistryKey), "Compare");
      string compareCommand = Registry.GetValue(registryPath, "Command", null) as string;
      return !string.IsNullOrEmpty(compareCommand) && compareCommand.IndexOf(toolPath, StringComparison.InvariantCultureIgnoreCase) >= 0;
    }

    private static void DeleteIntegrationToTfs(string vsRegistryKey)
    {
        // Deleting the whole ".*" tree removes the Merge entry and any other tool values stored
        // there, not just Compare.
        string registryPath = string.Format(@"{0}\TeamFoundation\SourceControl\DiffTools", vsRegistryKey);
        using (RegistryKey diffToolsKey = Registry.CurrentUser.OpenSubKey(registryPath, true))
        {
            if (diffToolsKey != null)
                diffToolsKey.DeleteSubKeyTree(".*");
        }
    }

    private static void CheckIntegrationToAnkhSvn(string vsVersion, string codeCompareInstallLocation)
    {
      string vsRegistryKey = string.Format(@"Software\AnkhSVN\AnkhSVN\VisualStudio\{0}\Configuration", vsVersion);
      // configurationKey is null when the AnkhSVN settings key is absent. AnkhSvnDiffContains then
      // returns false, so only the add branch can run, and it writes through Registry.SetValue,
      // which creates the key.
      using (RegistryKey configurationKey = Registry.CurrentUser.OpenSubKey(vsRegistryKey, true))
      {
        if (IsInstallerComponentSelected("ankhsvnintegration"))
        {
          bool needToClearIntegration = !AnkhSvnDiffContains(configurationKey, Path.Combine(codeCompareInstallLocation, "CodeCompare.exe"));
          if (needToClearIntegration)
            AddIntegrationToAnkhSvn(codeCompareInstallLocation, vsRegistryKey);
        }
        else
        {
          bool needToReset = AnkhSvnDiffContains(configurationKey, "CodeCompare.exe");
          if (needToReset)
          {
            // Passing false keeps DeleteValue from throwing when the value is absent.
            configurationKey.DeleteValue("DiffExePath", false);
            configurationKey.DeleteValue("MergeExePath", false);
          }
        }
      }
    }

    private static bool AnkhSvnDiffContains(RegistryKey configurationKey, string codeCompareTool)
    {
      if (configurationKey == null)
        return false;

      var compareCommand = configurationKey.GetValue("DiffExePath") as string;
      return !string.IsNullOrEmpty(compareCommand) && compareCommand.IndexOf(codeCompareTool, StringComparison.InvariantCultureIgnoreCase) >= 0;
    }

    private static void AddIntegrationToAnkhSvn(string codeCompareInstallLocation, string vsRegistryPath)
    {
        // Registry.SetValue needs a full path that starts with the root key name; Path.Combine
        // joins the two parts with a backslash.
        vsRegistryPath = Path.Combine("HKEY_CURRENT_USER",vsRegistryPath);
      // The executable path is quoted so spaces survive, and the $(...) tokens are left for
      // AnkhSVN to substitute.
      string diffCommand = string.Format(@"""{0}"" /SC=SVN /t1=""$(BaseName)"" /t2=""$(MineName)"" ""$(Base)"" ""$(Mine)""", 
            Path.Combine(codeCompareInstallLocation,"CodeCompare.exe"));
      Registry.SetValue(vsRegistryPath, "DiffExePath", diffCommand);

        string mergeCommand = string.Format(@"""{0}"" /SC=SVN /REMOVEFILES /BF=""$(Base)"" /BT=""$(BaseName)"" /MF=""$(Mine)"" /MT=""$(MineName)"" /TF=""$(Theirs)"" /TT=""$(TheirsName)"" /RF=""$(Merged)"" /RT=""$(MergedName)""",
      Path.Combine(codeCompareInstallLocation,"CodeMerge.exe"));  

        Registry.SetValue(vsRegistryPath, "MergeExePath", mergeCommand);

    }

    /// <summary>
    /// Plain substring match against the installer's component list, ignoring case.
    /// </summary>
    private static bool IsInstallerComponentSelected(string componentName)
    {
      return RegistryHelper.GetHKLM64StringValue(InstallerRegistry, "Inno Setup: Selected Components").IndexOf(componentName, StringComparison.InvariantCultureIgnoreCase) >= 0;
    }
  }
}
