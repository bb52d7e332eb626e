/*
 * Static helpers over the Visual Studio shell, used by the diff color code and the extension
 * settings. They lazily fetch and cache the DTE object, the IDE version and edition, command-line
 * and host checks, and the extension's configuration and user-settings registry roots, filling
 * each static cache on first use. BlendWithBackgroundColor reads the Environment background from
 * Fonts and Colors through VsPropertyProvider. It blends a translucent item color over that
 * background and writes the result to a named item, setting IsFontsAndColorsReading while it runs.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using EnvDTE;
using Devart.Common;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;

namespace Devart.CodeCompare.Vs
{
	public static class VsUtils
	{
		private const int ZombiePropertyId = -9014;
		private const int HiddenModePropertyId = -9022;

		private static int? s_VSVersion;
		private static string s_VSEdition;
		private static EnvDTE._DTE s_DTE;
		private static RegistryKey s_ExtensionConfigurationRoot;
		private static string s_ExtensionConfigurationKeyName;
		private static RegistryKey s_ExtensionSettingsRoot;
		private static string s_ExtensionSettingsKeyName;
		public static EnvDTE._DTE DTE
		{
			get { return GetDTE(); }
		}

		public static IServiceProvider ServiceProvider
		{
			get
			{
				// Any exception from the global provider yields null, which IsHiddenMode treats as
				// hidden mode and GetDTE as no DTE.
				try
				{
					IServiceProvider serviceProvider = Microsoft.VisualStudio.Shell.ServiceProvider.GlobalProvider;
					return serviceProvider;
				}
				catch
				{
					return null;
				}
			}
		}

		private static bool f_IsFontsAndColorsReading;
		public static bool IsFontsAndColorsReading
		{
			get { return f_IsFontsAndColorsReading; }
		}

		/// <summary>
		/// Holds the last background read from Fonts and Colors, starting as the system window
		/// color; it keeps its value when a later read fails.
		/// </summary>
		private static Color s_VsBackgroundColor = SystemColors.Window;
		private static bool? f_IsSupportedIDE;
		public static bool IsSupportedIDE
		{
			get
			{
				// Computed once: false only when the host executable name is devenvcom.exe in any
				// letter case, e.g. "C:\VS\devenvcom.exe"; an empty first argument counts as
				// supported.
				if (!f_IsSupportedIDE.HasValue)
				{
					string commandLineFileName = Environment.GetCommandLineArgs()[0];
					bool supportedHost = true;
					if (!string.IsNullOrEmpty(commandLineFileName))
					{
						commandLineFileName = Path.GetFileName(commandLineFileName);

						if (string.Equals(commandLineFileName, "devenvcom.exe", StringComparison.OrdinalIgnoreCase))
							supportedHost = false;
					}
					f_IsSupportedIDE = supportedHost;
				}
				return f_IsSupportedIDE.Value;
			}
		}

		private static bool? f_IsPerMonitorAware;
		public static bool IsPerMonitorAware
		{
			get
			{
				if (!f_IsPerMonitorAware.HasValue)
				{
					// Stored before the registry read, so if the read throws, later calls return
					// this cached false.
					f_IsPerMonitorAware = false;

					// Reads EnablePerMonitorDpiAwareness under the DTE registry root with
					// "_Config" appended; only an int equal to 1 makes the result true.
					object ppMonitorAware = Registry.GetValue(string.Format("{0}_Config", DTE.RegistryRoot), "EnablePerMonitorDpiAwareness", null);
					if (ppMonitorAware != null && ppMonitorAware is int)
						f_IsPerMonitorAware = ((int)ppMonitorAware) == 1;
				}
				return f_IsPerMonitorAware.Value;
			}
		}

		/// <summary>
		/// E.g. 14 
		/// </summary>
		public static int GetVSVersion()
		{
			// Takes the leading digits of DTE.Version, e.g. "17.0" gives 17. If there are no
			// digits or no DTE, it falls back to the major file version of the process executable.
			// Anything below 10 is then raised to 10, so the cached result is at least 10.
			if (!s_VSVersion.HasValue)
			{
				// Passing forced returns a DTE even while the shell is in its zombie state,
				// without caching it.
				_DTE dte = GetDTE(true);
				if (dte != null)
				{
					string version = dte.Version;
					if (!string.IsNullOrEmpty(version))
					{
						int len = 0;
						while (len < version.Length)
						{
							if (!char.IsDigit(version[len]))
								break;
							len++;
						}
						version = version.Substring(0, len);
						int val;
						if (int.TryParse(version, out val))
							s_VSVersion = val;
					}
				}

				if (!s_VSVersion.HasValue)
					s_VSVersion = FileVersionInfo.GetVersionInfo(Process.GetCurrentProcess().MainModule.FileName).FileMajorPart;

				s_VSVersion = Math.Max(10, s_VSVersion.Value);
			}
			return s_VSVersion.Value;
		}

		public static string GetVSEdition()
		{
			if (s_VSEdition == null)
			{
				// If no DTE is available the edition stays null and is retried on the next call; a
				// null Edition becomes empty so it is not retried.
				_DTE dte = GetDTE(true);
				if (dte != null)
					s_VSEdition = dte.Edition ?? string.Empty;
			}
			return s_VSEdition;
		}

		/// <summary>
		/// Resources suffix: "10.0", "11.0", etc.
		/// </summary>
		public static int GetResourcesSuffix()
		{
			// Because GetVSVersion is at least 10, the result is 10 or 11: version 10 gives 10,
			// and any later version gives 11.
			return Math.Min(11, GetVSVersion()); // Resources suffix: "10.0", "11.0", etc.
		}

		/// <returns>true if the command line option is found</returns>
		public static bool IsCommandLineOptionSet(IServiceProvider svcProvider, string paramName)
		{
			// If the SVsAppCommandLine service is absent, the cast yields null and the GetOption
			// call throws, which IsFirstLaunchSetup catches.
			int pfPresent = 0;
			string pbstrOptionValue = null;
			(svcProvider.GetService(typeof(SVsAppCommandLine)) as IVsAppCommandLine).GetOption(paramName, out pfPresent, out pbstrOptionValue);
			return pfPresent != 0;
		}

		/// <summary>
		/// Returns whether this is being run as part of the initial setup of a new instance of VS, or owned by some other application. Currently "/Embedding" is used for that detection.
		/// </summary>
		public static bool IsFirstLaunchSetup(IServiceProvider svcProvider)
		{
			try
			{
				// When the shell query succeeds and reports no such option, the argument scan
				// below is not run.
				if (IsCommandLineOptionSet(svcProvider, "Embedding"))
					return true;
			}
			catch
			{
				// Fallback scan: an argument matches only as "-Embedding" or "/Embedding" in any
				// letter case; "/Embedding:x" does not match.
				string[] args = Environment.GetCommandLineArgs();

				foreach (string param in args)
				{
					if (!string.IsNullOrEmpty(param))
					{
						char c = param[0];
						if ((c == '-') || (c == '/'))
						{
							if (string.Equals(param.Substring(1), "Embedding", StringComparison.OrdinalIgnoreCase))
								return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Reports hidden when there is no service provider or on first-launch setup; otherwise it
		/// is hidden only if the shell property query succeeds and returns true.
		/// </summary>
		public static bool IsHiddenMode()
		{
			IServiceProvider serviceProvider = ServiceProvider;
			if (serviceProvider == null)
				return true;

			if (IsFirstLaunchSetup(serviceProvider))
				return true;

			var shell = serviceProvider.GetService(typeof(SVsShell)) as IVsShell;
			object arg;
			return ErrorHandler.Succeeded(shell.GetProperty(HiddenModePropertyId, out arg)) && (bool)arg;
		}

		public static RegistryKey OpenUserSettingsRegistryKey(string keyName)
		{
			return OpenUserSettingsRegistryKey(keyName, false);
		}

		/// <summary>
		/// Returns null when the settings root could not be resolved or the subkey does not exist;
		/// the caller owns and disposes any key it gets.
		/// </summary>
		public static RegistryKey OpenUserSettingsRegistryKey(string keyName, bool writable)
		{
			InitializeExtensionRegistry();

			if (s_ExtensionSettingsRoot != null)
				return s_ExtensionSettingsRoot.OpenSubKey(RegistryHelper.Combine(s_ExtensionSettingsKeyName, keyName), writable);

			return null;
		}

		public static RegistryKey OpenConfigurationRegistryKey(string keyName)
		{
			InitializeExtensionRegistry();

			if (s_ExtensionConfigurationRoot != null)
				return s_ExtensionConfigurationRoot.OpenSubKey(RegistryHelper.Combine(s_ExtensionConfigurationKeyName, keyName));

			return null;
		}

		public static bool GetUserSettingsRegistry(out Microsoft.Win32.RegistryKey rootKey, out string registryKeyName)
		{
			InitializeExtensionRegistry();

			// Reports success only when both the hive and the key name were resolved.
			rootKey = s_ExtensionSettingsRoot;
			registryKeyName = s_ExtensionSettingsKeyName;
			return (rootKey != null) && (registryKeyName != null);
		}

		/// <summary>
		/// Returns false when the moniker's full path, compared after lower-casing, is the solution
		/// file or any project file of the solution. Otherwise it returns true, including when no
		/// solution file is set.
		/// </summary>
		public static bool IsDocumentAccessible(IVsSolution2 vsSolution, string moniker)
		{
			if (vsSolution == null)
				throw new ArgumentNullException("vsSolution");

			string fileName = Path.GetFullPath(moniker).ToLowerInvariant();

			uint iFilesCount;
			uint ramp = 0u;
			string[] rgbstrProjects;
			vsSolution.GetSolutionInfo(out string _, out string solutionFilePath, out string _);

			if (!string.IsNullOrEmpty(solutionFilePath))
			{
				if (fileName.Equals(Path.GetFullPath(solutionFilePath).ToLowerInvariant()))
					return false;

				// The first call passes a zero count to ask only for the number of project files;
				// the second fills an array of that size.
				if (vsSolution.GetProjectFilesInSolution(0, 0, null, out iFilesCount) == VSConstants.S_OK && iFilesCount > 0)
				{
					rgbstrProjects = new string[iFilesCount];
					if (vsSolution.GetProjectFilesInSolution(0, iFilesCount, rgbstrProjects, out ramp) == VSConstants.S_OK)
					{
						if (rgbstrProjects != null)
						{
							foreach (string project in rgbstrProjects)
							{
								// A project path that GetFullPath rejects is skipped instead of
								// failing the whole check.
								try
								{
									if (!string.IsNullOrEmpty(project))
									{
										if (fileName.Equals(Path.GetFullPath(project).ToLowerInvariant()))
											return false;
									}
								}
								catch
								{
								}
							}
						}
					}
				}
			}
			return true;
		}

		public static Color GetDocumentBackgroundColor()
		{
			// A null item name makes BlendWithBackgroundColor refresh and return the background
			// without writing to any item.
			return BlendWithBackgroundColor(null, Color.Empty);
		}

		/// <summary>
		/// Lets the catch blocks below also catch corrupted-state exceptions raised by the COM
		/// Fonts and Colors calls.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		public static Color BlendWithBackgroundColor(string itemName, Color itemColor)
		{
			FontsAndColorsItems fontsAndColors = null;
			f_IsFontsAndColorsReading = true;
			try
			{
				try
				{
					Property property = VsPropertyProvider.GetProperty("Environment", "FontsAndColors", "Items");
					if (property != null)
					{
						fontsAndColors = property.Object as FontsAndColorsItems;

						if (fontsAndColors != null)
						{
							ColorableItems environmentItem = fontsAndColors.Item("Environment");

							if (environmentItem != null)
							{
								// The Environment background arrives as a Win32 color value and is
								// converted to a Color.
								uint win32Color = environmentItem.Background;
								s_VsBackgroundColor = ColorTranslator.FromWin32((int)win32Color);
							}
						}
					}
				}
				catch (Exception ex)
				{
					Tracer.WriteError(ex);
				}

				if (itemName == null)
					return s_VsBackgroundColor;

				// A translucent color is blended with the editor background; an opaque one, such
				// as DiffTagManager's default, passes through unchanged.
				if (itemColor.A < 255)
					itemColor = AlphaBlend(s_VsBackgroundColor, itemColor);

				if (fontsAndColors != null)
				{
					try
					{
						ColorableItems viewerItem = fontsAndColors.Item(itemName);

						if (viewerItem != null)
						{
							uint viewerColor = (uint)ColorTranslator.ToWin32(itemColor);
							// Writes only on a change, so the stored setting is left alone when it
							// already matches.
							if (viewerItem.Background != viewerColor)
								viewerItem.Background = viewerColor;
						}
					}
					catch (Exception ex)
					{
						Tracer.WriteError(ex);
					}
				}
				// Returned even when writing to the item failed or no Fonts and Colors collection
				// was found.
				return itemColor;
			}
			finally
			{
				f_IsFontsAndColorsReading = false;
			}
		}

		/// <summary>
		/// The DTE is cached only when the shell's zombie property is missing or false. While the
		/// shell is zombie, forced calls get an uncached lookup and other calls get null.
		/// </summary>
		public static _DTE GetDTE(bool forced = false)
		{
			if (s_DTE == null)
			{
				IServiceProvider serviceProvider = ServiceProvider;
				if (serviceProvider == null)
					return null;

				IVsShell shell = serviceProvider.GetService(typeof(SVsShell)) as IVsShell;
				object isZombie;
				shell.GetProperty(ZombiePropertyId, out isZombie);
				if (!(isZombie is bool) || !(bool)isZombie)
					s_DTE = serviceProvider.GetService(typeof(_DTE)) as _DTE;
				else if (forced)
					return serviceProvider.GetService(typeof(_DTE)) as _DTE;
			}

			return s_DTE;
		}

		/// <summary>
		/// Maps the shell's root handle to the current-user or local-machine hive; any other handle
		/// yields null.
		/// </summary>
		private static RegistryKey GetRegistryKey(uint rootHandle)
		{
			__VsLocalRegistryRootHandle handle = (__VsLocalRegistryRootHandle)rootHandle;
			if (handle == __VsLocalRegistryRootHandle.RegHandle_CurrentUser)
				return Registry.CurrentUser;

			if (handle == __VsLocalRegistryRootHandle.RegHandle_LocalMachine)
				return Registry.LocalMachine;

			return null;
		}

		private static void InitializeExtensionRegistry()
		{
			// The guard checks only the configuration root. While that root is unresolved, every
			// caller retries the whole lookup; once it is resolved, the settings root is never
			// looked up again.
			if ((s_ExtensionConfigurationRoot == null) && (ServiceProvider != null))
			{
				var registry = ServiceProvider.GetService(typeof(SLocalRegistry)) as ILocalRegistry4;

				if (registry != null)
				{
					uint rootHandle;

					registry.GetLocalRegistryRootEx((uint)__VsLocalRegistryType.RegType_Configuration, out rootHandle, out s_ExtensionConfigurationKeyName);
					s_ExtensionConfigurationRoot = GetRegistryKey(rootHandle);
					// A key name without a known hive is cleared so that callers see both as
					// unset.
					if (s_ExtensionConfigurationRoot == null)
						s_ExtensionConfigurationKeyName = null;

					registry.GetLocalRegistryRootEx((uint)__VsLocalRegistryType.RegType_UserSettings, out rootHandle, out s_ExtensionSettingsKeyName);
					s_ExtensionSettingsRoot = GetRegistryKey(rootHandle);
					if (s_ExtensionSettingsRoot == null)
						s_ExtensionSettingsKeyName = null;
				}
			}
		}

		/// <summary>
		/// Not inlined, so the JIT resolves ColorProvider only when this method is first compiled,
		/// which happens only for a translucent item color.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining | System.Runtime.CompilerServices.MethodImplOptions.NoOptimization)]
		private static Color AlphaBlend(Color foreground, Color background)
		{
			return Devart.Shell.Compare.ColorProvider.AlphaBlend(foreground, background);
		}
	}
}
