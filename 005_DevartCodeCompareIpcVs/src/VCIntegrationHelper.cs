/*
 * Keeps the current user's registry settings for the running Visual Studio instance in line with
 * the installed compare tool. CheckIntegrations builds a root suffix from the VS version and
 * instance, and only when the stored code-base value for that suffix differs from the common tools
 * path does it rewrite that value and then reconcile the VC and TFS diff and merge tool entries.
 * For each of the two, the product type decides the direction: if it contains the marker, entries
 * not pointing at the tool are rewritten; otherwise entries that name the tool are deleted.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Devart.Common;
using Microsoft.Win32;
using Devart.CodeCompare.Vs;

namespace Devart.CodeCompare.Ipc.Vs
{
	public static class VCIntegrationHelper
	{
		public static void CheckIntegrations()
		{
			// Null here means a VS 15 or later instance whose instance id could not be found,
			// which stops the whole check below.
			string rootSuffix = GetEffectiveRootSuffix();

			string vsCommonToolsPath = RegistryHelper.GetHKLM64StringValue(VsUtils.VsRegKeyPath, VsUtils.VsCommonToolsKey);
			string assemblyPath = RegistryHelper.GetHKLM64StringValue(VsUtils.VsRegKeyPath, AssemblyUtils.AssemblyPathRegKey);
			// Any of the three values missing leaves the registry untouched.
			if (string.IsNullOrEmpty(rootSuffix) || string.IsNullOrEmpty(vsCommonToolsPath) || string.IsNullOrEmpty(assemblyPath))
				return;

			// Opened writable because the code-base value may be replaced below; an absent key
			// ends the check.
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(AssemblyUtils.InprocManagedCodeBasePath, true))
			{
				if (key == null)
					return;

				string valueName = AssemblyUtils.AssemblyCodeBase + rootSuffix;
				// The comparison ignores case, so a stored path differing only in letter case
				// counts as current and neither the value nor the tool settings are rewritten; the
				// VC and TFS checks run only after the value changes.
				if (!string.Equals(key.GetValue(valueName) as string, vsCommonToolsPath, StringComparison.InvariantCultureIgnoreCase))
				{
					key.SetValue(valueName, vsCommonToolsPath);

					CheckVcDiffSettings(rootSuffix, assemblyPath);
					CheckTfsSettings(rootSuffix, assemblyPath);
				}
			}
		}

		private static string GetEffectiveRootSuffix()
		{
			int versionNumber = VsUtils.GetVSVersion();
			// For example version 14 gives "14.0", while version 16 with instance id "a1b2" gives
			// "16.0_a1b2", keeping side-by-side installs of the same version apart.
			string rootSuffix = versionNumber + ".0";
			if (versionNumber >= 15)
			{
				string instanceId = VsInstance.GetCurrentVsInstanceId();
				if (string.IsNullOrEmpty(instanceId))
					return null;

				rootSuffix = rootSuffix + "_" + instanceId;
			}

			return rootSuffix;
		}

		private static void CheckVcDiffSettings(string rootSuffix, string assemblyPath)
		{
			string vcRegKeyPath = AssemblyUtils.DevenvRegKeyPath + rootSuffix;
			// When the product type contains "VC", a missing registration or one not naming the
			// full tool path is rewritten; otherwise a registration that names the tool executable
			// anywhere in its path is deleted.
			if (IsVcProduct(@"VC"))
			{
				if (IsVcDiffSettingsInvalid(vcRegKeyPath, Path.Combine(assemblyPath, AssemblyUtils.VcToolNameDiffExe)))
				{
					UpdateVcDiffToolSettings(assemblyPath, vcRegKeyPath);
				}
			}
			else
			{
				// Passing only the executable name matches the tool wherever it was installed, so
				// a registration left from another install folder is removed as well.
				if (!IsVcDiffSettingsInvalid(vcRegKeyPath, AssemblyUtils.VcToolNameDiffExe))
				{
					RemoveVcDiffToolSettings(vcRegKeyPath);
				}
			}
		}

		private static void UpdateVcDiffToolSettings(string assemblyPath, string vcRegKeyPath)
		{
			string diffToolRegKeyPath = string.Format(AssemblyUtils.VcDiffToolRegKeyFormat, vcRegKeyPath);
			Registry.SetValue(diffToolRegKeyPath, AssemblyUtils.ToolPathValueName, Path.Combine(assemblyPath, AssemblyUtils.VcToolNameDiffExe));
			Registry.SetValue(diffToolRegKeyPath, AssemblyUtils.ToolArgumentsValueName, AssemblyUtils.VcDiffToolArguments);

			// The merge tool entry points at the IPC library rather than the diff executable, each
			// with its own argument string.
			string mergeToolRegKeyPath = string.Format(AssemblyUtils.VcMergeToolRegKeyFormat, vcRegKeyPath);
			Registry.SetValue(mergeToolRegKeyPath, AssemblyUtils.ToolPathValueName, Path.Combine(assemblyPath, AssemblyUtils.ConstIpcVsDll));
			Registry.SetValue(mergeToolRegKeyPath, AssemblyUtils.ToolArgumentsValueName, AssemblyUtils.VcMergeToolArguments);
		}

		private static bool IsVcDiffSettingsInvalid(string vcRegKeyPath, string vcCompareToolName)
		{
			// Registry.GetValue gives null for a missing key and the default null for a missing
			// value, so both end up treated as invalid.
			string registeredVcCompareToolName = Registry.GetValue(Path.Combine(string.Format(AssemblyUtils.VcToolsRegKeyPath, vcRegKeyPath), AssemblyUtils.AVcDiffRegKeyName), AssemblyUtils.ToolPathValueName, null) as string;

			// The match is a case-insensitive substring test, not equality, so a registered path
			// such as a quoted or longer command line still counts as valid when it contains the
			// given name.
			return string.IsNullOrEmpty(registeredVcCompareToolName) || registeredVcCompareToolName.IndexOf(vcCompareToolName, StringComparison.InvariantCultureIgnoreCase) < 0;
		}

		private static void RemoveVcDiffToolSettings(string vcRegKeyPath)
		{
			string vcToolsRegKeyPath = string.Format(AssemblyUtils.VcDiffRegKeyPath, vcRegKeyPath);
			using (RegistryKey vcRegKey = Registry.CurrentUser.OpenSubKey(vcToolsRegKeyPath, true))
			{
				if (vcRegKey != null)
				{
					vcRegKey.DeleteSubKeyTree(AssemblyUtils.AVcDiffRegKeyName);
				}
			}
		}

		private static void CheckTfsSettings(string rootSuffix, string assemblyPath)
		{
			string tfsToolsRegKeyPath = string.Format(AssemblyUtils.FormatTfsMergeToolsSettings, rootSuffix);
			// The key may be null when the TFS settings key does not exist;
			// IsTfsDiffSettingsInvalid treats that as invalid, so the update path recreates it and
			// the removal path is skipped.
			using (RegistryKey tfsToolsRegKey = Registry.CurrentUser.OpenSubKey(tfsToolsRegKeyPath, true))
			{
				if (IsVcProduct(@"TF"))
				{
					if (IsTfsDiffSettingsInvalid(tfsToolsRegKey, Path.Combine(assemblyPath, AssemblyUtils.VcToolNameDiffExe)))
					{
						UpdateTfsDiffToolSettings(assemblyPath, tfsToolsRegKeyPath);
					}
				}
				else
				{
					if (!IsTfsDiffSettingsInvalid(tfsToolsRegKey, AssemblyUtils.VcToolNameDiffExe))
					{
						// Passing false makes a missing value no error, so either value may
						// already be absent.
						tfsToolsRegKey.DeleteValue(AssemblyUtils.TfsCompareToolValue, false);
						tfsToolsRegKey.DeleteValue(AssemblyUtils.TfsCompareOptionsValue, false);
					}
				}
			}
		}

		private static bool IsTfsDiffSettingsInvalid(RegistryKey tfsToolsRegKey, string vcCompareToolName)
		{
			if (tfsToolsRegKey == null)
				return true;

			string registeredTfsCompareToolName = tfsToolsRegKey.GetValue(AssemblyUtils.TfsCompareToolValue) as string;
			return string.IsNullOrEmpty(registeredTfsCompareToolName) || registeredTfsCompareToolName.IndexOf(vcCompareToolName, StringComparison.InvariantCultureIgnoreCase) < 0;
		}

		private static void UpdateTfsDiffToolSettings(string assemblyPath, string tfsToolsRegKeyPath)
		{
			// Registry.SetValue takes a key name that starts with a root hive and creates the key
			// when absent, unlike the relative path used with OpenSubKey in CheckTfsSettings.
			tfsToolsRegKeyPath = Path.Combine(AssemblyUtils.CurrentUserRegKeyPath, tfsToolsRegKeyPath);

			// The format strings wrap the full tool paths into the command and options text stored
			// for TFS.
			string tfDiffTool = string.Format(AssemblyUtils.TfsCompareToolSampleValue, Path.Combine(assemblyPath, AssemblyUtils.VcToolNameDiffExe));
			Registry.SetValue(tfsToolsRegKeyPath, AssemblyUtils.TfsCompareToolValue, tfDiffTool);

			string tfDiffOptions = string.Format(AssemblyUtils.TfsCompareOptionsSampleValue, Path.Combine(assemblyPath, AssemblyUtils.ConstIpcVsDll));
			Registry.SetValue(tfsToolsRegKeyPath, AssemblyUtils.TfsCompareOptionsValue, tfDiffOptions);
		}

		private static bool IsVcProduct(string productTypeRegValue)
		{
			// Both callers rely on a case-insensitive substring test on the product type string,
			// so a product type containing both markers enables VC and TFS entries alike.
			return RegistryHelper.GetHKLM64StringValue(VsUtils.VsRegKeyPath, VsUtils.VsProductTypeRegValue).IndexOf(productTypeRegValue, StringComparison.InvariantCultureIgnoreCase) >= 0;
		}
	}
}
