/*
 * Finds installed Visual Studio instances with their display name, install folder and version.
 * Versions 8.0 to 11.0 are probed through registry keys, and newer ones through the COM setup
 * configuration API; GetAllInstances merges both into one list. New instances are enumerated once
 * and cached in a static list, then on each call filtered by major version, sorted by install date
 * and trimmed or padded to exactly ten entries.
 */
using Microsoft.VisualStudio.Setup.Configuration;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Devart.Common
{
	public class VsInstance
	{
		public VsInstance()
		{
		}

		public string DisplayName { get; set; }

		public string InstallDir { get; set; }

		public string Version { get; set; }

		/// <summary>
		/// Used only to order new instances; registry-based instances leave it zero.
		/// </summary>
		private System.Runtime.InteropServices.ComTypes.FILETIME _installDate;

		/// <summary>
		/// Filled on the first GetNewInstances call and reused by every later call whatever
		/// arguments they pass; if enumeration throws, whatever was added before the throw stays
		/// cached.
		/// </summary>
		private static List<VsInstance> _newInstances;

		/// <summary>
		/// Matched case-insensitively anywhere in a new instance's display name; a name containing
		/// none of these is skipped.
		/// </summary>
		private static readonly string[] _supportedEditions = ["Ent", "Pro", "Com", "Premium"];

		/// <summary>
		/// With includeNulls the list has four registry slots and then ten new-instance slots, null
		/// where nothing was found, so an index names a fixed slot; that holds unless the
		/// new-instance lookup fails as below and adds none.
		/// </summary>
		public static List<VsInstance> GetAllInstances(bool includeNulls, bool ignoreVs17Exceptions)
		{
			List<VsInstance> instances = [];

			instances.Add(GetOldInstance("8.0", @"Microsoft Visual Studio 2005 (x86)"));
			instances.Add(GetOldInstance(@"9.0", @"Microsoft Visual Studio 2008 (x86)"));
			instances.Add(GetOldInstance(@"10.0", @"Microsoft Visual Studio 2010 (x86)"));
			instances.Add(GetOldInstance(@"11.0", @"Microsoft Visual Studio 2012 (x86)"));
			try
			{
				instances.AddRange(GetNewInstances(15, ignoreVs17Exceptions));
			}
			catch (Exception ex)
			{
				// Only a FileNotFoundException whose message mentions VSInit.dll is swallowed,
				// leaving just the registry entries; any other failure propagates.
				if ((!(ex is System.IO.FileNotFoundException)) || (ex.Message.IndexOf("VSInit.dll", StringComparison.InvariantCultureIgnoreCase) < 0))
					throw;
			}

			if (!includeNulls)
				instances.RemoveAll(instance => instance == null);

			return instances;
		}

		public static string GetCurrentVsInstanceId()
		{
			try
			{
				// Any exception, from creating the COM object through reading the id, yields null.
				var configuration = ((SetupConfiguration)(Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("177F0C4A-1CD3-4DE7-A32C-71DBBB9FA36D")))));
				var instanceForCurrentProcess = configuration.GetInstanceForCurrentProcess();
				return instanceForCurrentProcess.GetInstanceId();
			}
			catch
			{
				return null;
			}
		}

		private static List<VsInstance> GetNewInstances(int minimumVersion, bool ignoreException)
		{
			if (_newInstances == null)
			{
				_newInstances = new List<VsInstance>();
				try
				{
					// Fetches at most 100 instances in one Next call; ins receives how many were
					// actually filled.
					ISetupInstance[] allInstances = new ISetupInstance[100];
					int ins = 0;
					SetupConfiguration currentConfig = ((SetupConfiguration)(Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("177F0C4A-1CD3-4DE7-A32C-71DBBB9FA36D")))));
					currentConfig.EnumAllInstances().Next(allInstances.Length, allInstances, out ins);

					// Counts instances per display name, for example two instances sharing a name
					// give it a count of 2, used below to tell them apart.
					var dupes = new Dictionary<string, int>();
					for (int i = 0; i < ins; i++)
					{
						var name = allInstances[i].GetDisplayName(0);
						dupes.TryGetValue(name, out int val);
						val++;
						dupes[name] = val;
					}

					for (int i = 0; i < ins; i++)
					{
						ISetupInstance instance = allInstances[i];
						// An installation version such as 16.11.34 reduces to 16.11; a version
						// with no dot is skipped.
						string[] versionParts = instance.GetInstallationVersion().Split(['.']);
						if (versionParts.Length > 1)
						{
							var version = versionParts[0] + @"." + versionParts[1];

							string displayName = instance.GetDisplayName(0);

							bool isSupported = _supportedEditions.Any(e => displayName.IndexOf(e, StringComparison.InvariantCultureIgnoreCase) >= 0);
							if (isSupported)
							{
								// A shared name gets the version appended, as "Name - 16.11", so
								// the names differ unless the two instances also share
								// major.minor.
								if (dupes[displayName] > 1)
								{
									displayName = string.Format(CultureInfo.InvariantCulture, "{0} - {1}", displayName, version);
								}

								_newInstances.Add(new VsInstance
								{
									DisplayName = displayName,
									InstallDir = instance.ResolvePath(null),
									Version = version,
									_installDate = instance.GetInstallDate()
								});
							}
						}
					}
				}
				catch
				{
					// With ignoreException the failure is swallowed and the instances collected
					// before it are kept.
					if (!ignoreException)
						throw;
				}
			}

			List<VsInstance> filteredInstances = new List<VsInstance>(10);
			foreach (VsInstance instance in _newInstances)
			{
				// Version holds major.minor only, which Version parses; Major is compared with the
				// minimum, 15 when called from GetAllInstances.
				Version version = new Version(instance.Version);
				if (version.Major >= minimumVersion)
				{
					filteredInstances.Add(instance);
				}
			}

			// Oldest first: compares the high 32 bits of the install FILETIME, then breaks ties
			// with the low 32 bits.
			filteredInstances.Sort(delegate (VsInstance a, VsInstance b)
			{
				int result = a._installDate.dwHighDateTime.CompareTo(b._installDate.dwHighDateTime);
				if (result == 0)
				{
					result = a._installDate.dwLowDateTime.CompareTo(b._installDate.dwLowDateTime);
				}
				return result;
			});

			// Keeps the ten oldest, then pads with null so exactly ten entries come back, for
			// example three instances followed by seven nulls.
			if (filteredInstances.Count > 10)
			{
				filteredInstances.RemoveRange(10, filteredInstances.Count - 10);
			}

			while (filteredInstances.Count < 10)
			{
				filteredInstances.Add(null);
			}

			return filteredInstances;
		}

		private static VsInstance GetOldInstance(string version, string displayName)
		{
			// For example, version 10.0 reads InstallDir under
			// SOFTWARE\Microsoft\VisualStudio\10.0; null comes back unless that value is non-empty
			// and the edition check passes.
			string setupKeyPath = @"SOFTWARE\Microsoft\VisualStudio\" + version;
			string installDir = RegistryHelper.GetHKLM32StringValue(setupKeyPath, "InstallDir");
			if (!string.IsNullOrEmpty(installDir) && IsEditionSupported(setupKeyPath + @"\Setup"))
			{
				return new VsInstance
				{
					DisplayName = displayName,
					InstallDir = installDir,
					Version = version
				};
			}
			return null;
		}

		/// <summary>
		/// A missing Setup key rejects the version; otherwise any VS subkey that is not a
		/// professional edition accepts it, and failing that, both marker subkeys must exist.
		/// </summary>
		private static bool IsEditionSupported(string setupKeyPath)
		{
			if (!RegistryHelper.IsSubKeyExist(setupKeyPath))
				return false;

			string vsKeyPath = setupKeyPath + @"\VS";
			if (RegistryHelper.IsSubKeyExist(vsKeyPath))
			{
				foreach (string subKeyName in RegistryHelper.GetSubKeyNames(vsKeyPath))
				{
					// Lowercasing makes the check case-insensitive: "Professional" is passed over,
					// while any other subkey name returns true at once.
					string edition = subKeyName.ToLowerInvariant();
					if ((edition != "professional") && (edition != "vcprofessional"))
						return true;
				}
			}

			bool hasVSDir = false;
			bool hasVSDev = false;
			// Reached when there is no VS subkey or it lists only the two excluded names; both a
			// vsdir subkey and one whose name contains vsdev are required.
			foreach (string subKeyName in RegistryHelper.GetSubKeyNames(setupKeyPath))
			{
				string edition = subKeyName.ToLowerInvariant();
				if (edition == "vsdir")
					hasVSDir = true;
				if (edition.Contains("vsdev"))
					hasVSDev = true;
			}
			return (hasVSDir && hasVSDev);
		}
	}
}
