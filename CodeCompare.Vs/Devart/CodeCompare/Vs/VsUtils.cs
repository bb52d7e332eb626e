using System;
using System.Diagnostics;
using System.IO;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using EnvDTE;
using EnvDTE80;
using Microsoft.Win32;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.Common;

namespace Devart.CodeCompare.Vs
{
	/// <summary>
	/// Class for invoking some common operations.
	/// </summary>
	public static class VsUtils
	{
		/// <summary>
		/// Shell property id queried to detect command line mode.
		/// </summary>
		private const int IsInCommandLineModePropertyId = -9022;

		/// <summary>
		/// Shell property id queried before the DTE object is cached.
		/// </summary>
		private const int IsInLightweightSolutionLifetimeModePropertyId = -9014;

		/// <summary>
		/// Get the DTE Object
		/// </summary>
		public static _DTE DTE
		{
			get { return GetDTE(); }
		}

		/// <summary>
		/// Gets the service provider.
		/// </summary>
		/// <value>The service provider.</value>
		public static IServiceProvider ServiceProvider
		{
			get
			{
				try
				{
					return Microsoft.VisualStudio.Shell.ServiceProvider.GlobalProvider;
				}
				catch 
				{
					//we can get an exception if called from abl
					return null;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether [is document reading].
		/// </summary>
		/// <value><c>true</c> if [is document reading]; otherwise, <c>false</c>.</value>
		public static bool IsFontsAndColorsReading
		{
			get { return _isFontsAndColorsReading; }
		}

		/// <summary>
		/// <see langword="true"/> if IDE is supported
		/// </summary>
		/// <remarks>
		/// Not supported scenario but possible:
		/// Microsoft Expression Blend (started from Solution Explorer)
		/// </remarks>
		public static bool IsSupportedIDE
		{
			get
			{
				// The result is computed once from the executable name and reused afterwards.
				if (!_isSupportedIDE.HasValue)
				{
					// A process started without arguments would throw here, but the host process
					// normally passes its path as the first argument.
					string filename = Environment.GetCommandLineArgs()[0];
					bool isSupportedIDE = true;
					if (!string.IsNullOrEmpty(filename))
					{
						filename = Path.GetFileName(filename);
						if (string.Equals(filename, "blend.exe", StringComparison.OrdinalIgnoreCase))
							isSupportedIDE = false;
					}

					_isSupportedIDE = isSupportedIDE;
				}
				return _isSupportedIDE.Value;
			}
		}

		/// <summary>
		/// Gets the VS version.
		/// </summary>
		/// <remarks>Returns 10 for Version2010, 11 for Version2012, 12 for Version2013, 14 for Version2015, 15 for Version2017 and 16 for Version2019</remarks>
		/// <returns></returns>
		public static int GetVSVersion()
		{
			if (!_vsVersion.HasValue)
			{
				// Forced access returns a DTE even in lightweight solution mode, where GetDTE
				// otherwise returns null.
				var dte = GetDTE(true);
				if (dte != null)
				{
					string version = dte.Version;
					if (!string.IsNullOrEmpty(version))
					{
						// Only the leading digits are kept, e.g. "16.0" gives 16. A version that
						// starts with a non-digit leaves an empty string, which fails to parse.
						int pos = 0;
						while (pos < version.Length)
						{
							if (!char.IsDigit(version[pos]))
								break;
							++pos;
						}
						version = version.Substring(0, pos);
						int major;
						if (int.TryParse(version, out major))
							_vsVersion = major;
					}
				}

				if (!_vsVersion.HasValue)
				{
					// When DTE gives no version, the major file version of the host executable is
					// used instead.
					string processFullPath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
					FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(processFullPath);
					_vsVersion = versionInfo.FileMajorPart;
				}

				// Values below 10 are raised to 10, so callers never see an older major version.
				_vsVersion = Math.Max(10, _vsVersion.Value);
			}
			return _vsVersion.Value;
		}

		public static string GetVSEdition()
		{
			// The edition stays null and is queried again while no DTE is available. Once DTE is
			// available, a null edition is stored as an empty string.
			if (_vsEdition == null)
			{
				var dte = GetDTE(true);
				if (dte != null)
				{
					_vsEdition = dte.Edition ?? string.Empty;
				}
			}
			return _vsEdition;
		}

		/// <summary>
		/// VS version.
		/// </summary>
		private static int? _vsVersion;
		private static string _vsEdition;

		/// <summary>
		/// Gets the resources suffix (this is the last version avalilable)
		/// </summary>
		/// <returns></returns>
		public static int GetResourcesSuffix()
		{
			// The value is capped at 11, e.g. version 16 gives 11, and 10 stays 10.
			return Math.Min(11, GetVSVersion());
		}

		/// <summary>
		/// Gets a value indicating whether command line [is option set].
		/// </summary>
		/// <param name="svcProvider">The service provider.</param>
		/// <param name="paramName">Name of the param.</param>
		/// <returns>
		/// 	<c>true</c> if [is option set]; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsCommandLineOptionSet(IServiceProvider svcProvider, string paramName)
		{
			int result = 0;
			string command = null;
			// When the service is missing the cast gives null, so GetOption throws.
			// IsFirstLaunchSetup relies on that to fall back to raw arguments.
			IVsAppCommandLine commandLine = svcProvider.GetService(typeof(SVsAppCommandLine)) as IVsAppCommandLine;
			commandLine.GetOption(paramName, out result, out command);
			return result != 0;
		}

		/// <summary>
		/// Determines whether [is first launch setup] [the specified service provider].
		/// </summary>
		/// <param name="svcProvider">The service provider.</param>
		/// <returns>
		///   <c>true</c> if [is first launch setup] [the specified service provider]; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsFirstLaunchSetup(IServiceProvider svcProvider)
		{
			try
			{
				if (IsCommandLineOptionSet(svcProvider, "firstlaunchsetup"))
					return true;
			}
			catch // VS could not resolve IVsAppCommandLine service, try old way
			{
				// http://msdn.microsoft.com/en-us/library/bb166441.aspx
				string[] args = Environment.GetCommandLineArgs();
				foreach (string arg in args)
				{
					if (string.IsNullOrEmpty(arg))
						continue;
					// Both "-firstlaunchsetup" and "/firstlaunchsetup" match, ignoring case.
					if ((arg[0] == '-') || (arg[0] == '/'))
					{
						if (string.Equals(arg.Substring(1), "firstlaunchsetup", StringComparison.OrdinalIgnoreCase))
							return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Determines whether VS is in hidden mode
		/// </summary>
		/// <returns></returns>
		public static bool IsHiddenMode()
		{
			// With no service provider, for example outside the shell, the IDE is treated as
			// hidden.
			if (ServiceProvider == null)
			{
				return true;
			}

			if (IsFirstLaunchSetup(ServiceProvider))
			{
				return true;
			}

			IVsShell shell = ServiceProvider.GetService(typeof(SVsShell)) as IVsShell;
			object isUserInteractive = null;
			// This is true only when the property query succeeds and reports command line mode. A
			// failed query counts as not hidden.
			return (ErrorHandler.Succeeded(shell.GetProperty(IsInCommandLineModePropertyId, out isUserInteractive))
					&& (bool)isUserInteractive);
		}

		/// <summary>
		/// Returns user settings registry key for the specified key name.
		/// </summary>
		/// <param name="keyName"></param>
		/// <returns></returns>
		public static RegistryKey OpenUserSettingsRegistryKey(string keyName)
		{
			return OpenUserSettingsRegistryKey(keyName, false);
		}

		/// <summary>
		/// Returns user settings registry key for the specified key name.
		/// </summary>
		/// <param name="keyName"></param>
		/// <param name="writable"></param>
		/// <returns></returns>
		public static RegistryKey OpenUserSettingsRegistryKey(string keyName, bool writable)
		{
			CheckRegistryInitialization();
			if (_userSettingsRegistryKey == null)
				return null;
			// The subkey path is the IDE user settings root plus keyName. The caller owns the
			// returned key and must dispose it.
			RegistryKey subKey = _userSettingsRegistryKey.OpenSubKey(
				RegistryHelper.Combine(_userSettingsRegistryKeyName, keyName), writable);
			return subKey;
		}

		public static RegistryKey OpenConfigurationRegistryKey(string keyName)
		{
			CheckRegistryInitialization();
			// Null is returned when the configuration root is neither HKCU nor HKLM, or when the
			// registry service is unavailable.
			if (_configurationRegistryKey == null) return null;
			RegistryKey subKey = _configurationRegistryKey.OpenSubKey(
				RegistryHelper.Combine(_configurationRegistryKeyName, keyName), false);
			return subKey;
		}
		/// <summary>
		/// Returns user settings registry key for the Visual Studio.
		/// </summary>
		/// <param name="rootKey">The user settings registry key.</param>
		/// <param name="registryKeyName">The registry key name.</param>
		/// <returns>
		/// The <c>true</c> if user settings registry key exists, <c>false</c> otherwise.
		/// </returns>
		public static bool GetUserSettingsRegistry(out RegistryKey rootKey, out string registryKeyName)
		{
			CheckRegistryInitialization();
			// Both outputs are null until the registry service has been reached, and then this
			// returns false.
			rootKey = _userSettingsRegistryKey;
			registryKeyName = _userSettingsRegistryKeyName;
			return (rootKey != null) && (registryKeyName != null);
		}

		public static bool IsDocumentAccessible(IVsSolution2 vsSolution, string moniker)
		{
			if (vsSolution == null)
				throw new ArgumentNullException("vsSolution");
			// Paths are compared after full-path normalization and lower-casing, so case and
			// relative forms do not cause a mismatch.
			string filenameLower = Path.GetFullPath(moniker).ToLowerInvariant();
			// solution file
			string solutionDir, solutionFile, userOptsFile;
			vsSolution.GetSolutionInfo(out solutionDir, out solutionFile, out userOptsFile);
			if (!string.IsNullOrEmpty(solutionFile))
			{
				string solutionFileLower = Path.GetFullPath(solutionFile).ToLowerInvariant();
				if (filenameLower.Equals(solutionFileLower))
					return false;

				uint requiredSize;
				// The first call passes a null buffer to get the count, and the second call fills
				// an array of that size.
				if ((vsSolution.GetProjectFilesInSolution(0, 0, null, out requiredSize) == VSConstants.S_OK) && (requiredSize > 0))
				{
					string[] fileNames = new string[requiredSize];
					uint fetchedSize;
					if ((vsSolution.GetProjectFilesInSolution(0, requiredSize, fileNames, out fetchedSize) == VSConstants.S_OK) && (fileNames != null))
					{
						foreach (string fileName in fileNames)
							try
							{
								if (string.IsNullOrEmpty(fileName)) continue;
								string projectFileLower = Path.GetFullPath(fileName).ToLowerInvariant();
								if (filenameLower.Equals(projectFileLower))
									return false;
							}
							catch { }
					}
				}
			}
			// The solution file and the project files are reported as inaccessible; any other path
			// is accessible, including when no solution is open.
			return true;
		}
		/// <summary>
		/// Gets the document background color.
		/// </summary>
		/// <returns></returns>
		public static Color GetDocumentBackgroundColor()
		{
			// A null item name makes BlendWithBackgroundColor only read and return the background.
			return BlendWithBackgroundColor(null, Color.Empty);
		}

		/// <summary>
		/// Blends the color of the with background.
		/// </summary>
		/// <param name="itemName">Name of the item.</param>
		/// <param name="itemColor">Color of the item.</param>
		/// <returns></returns>
		[HandleProcessCorruptedStateExceptions]
		public static Color BlendWithBackgroundColor(string itemName, Color itemColor)
		{
			FontsAndColorsItems fontsItems = null;
			// This flag marks the read and write of Fonts and Colors so other logic can stay idle
			// until it is done. It is reset in the finally block.
			_isFontsAndColorsReading = true;
			try
			{
				try
				{
					Property property = VsPropertyProvider.GetProperty("FontsAndColors", "TextEditor", "FontsAndColorsItems");
					if (property != null)
					{
						fontsItems = property.Object as FontsAndColorsItems;
						if (fontsItems != null)
						{
							var colorPlanText = fontsItems.Item("Plain Text");
							// On failure the last known background is kept, and it starts as
							// SystemColors.Window.
							if (colorPlanText != null)
								_backgroundColor = ColorTranslator.FromWin32((int)colorPlanText.Background);
						}
					}
				}
				catch (Exception ex)
				{
					Tracer.WriteError(ex);
				}

				if (itemName == null)
                    return _backgroundColor;

				// Only translucent colors are blended. An opaque color such as (255,190,240,255)
				// is written as it is.
				if (itemColor.A < 255)
					itemColor = AlphaBlend(_backgroundColor, itemColor);

				if (fontsItems != null)
				{
					try
					{
						var colorItem = fontsItems.Item(itemName);
						if (colorItem != null)
						{
							var newColor = (uint)ColorTranslator.ToWin32(itemColor);
							// The setting is written only when it differs, which avoids needless
							// change events.
							if (colorItem.Background != newColor)
								colorItem.Background = newColor;
						}
					}
					catch (Exception ex)
					{
						Tracer.WriteError(ex);
					}
				}
				return itemColor;
			}
			finally
			{
				_isFontsAndColorsReading = false;
			}
		}

		/// <summary>
		/// Global instance of DTE
		/// </summary>
		public static _DTE GetDTE(bool forced = false)
		{
			// The check on ServiceProvider is repeated because each read of the property queries
			// the global provider again.
			if (_dte == null && ServiceProvider != null)
			{
				IServiceProvider serviceProvider = ServiceProvider;
				if (serviceProvider == null)
					return null;
				object lifetimeObj;
				IVsShell shell = serviceProvider.GetService(typeof(SVsShell)) as IVsShell;
				shell.GetProperty(IsInLightweightSolutionLifetimeModePropertyId, out lifetimeObj);
				// In lightweight solution mode DTE is not cached, and it is returned only for
				// forced calls.
				bool isLightweightSolutionLifetimeMode = (null != lifetimeObj && lifetimeObj is bool && (bool)lifetimeObj);
				if (!isLightweightSolutionLifetimeMode)
				{
					// A null result leaves _dte null, so the lookup is tried again on the next
					// call.
					_dte = serviceProvider.GetService(typeof(_DTE)) as _DTE;
				}
				else if (forced)
				{
					return serviceProvider.GetService(typeof(_DTE)) as _DTE;
				}

			}
			return _dte;
		}

		private static RegistryKey ToRegistryKey(uint localRegistryRootHandle)
		{
			__VsLocalRegistryRootHandle handle = (__VsLocalRegistryRootHandle)localRegistryRootHandle;
			// Only HKCU and HKLM roots are mapped. Any other handle gives null, and the caller
			// then also clears the key name.
			if (handle == __VsLocalRegistryRootHandle.RegHandle_CurrentUser)
				return Registry.CurrentUser;
			if (handle == __VsLocalRegistryRootHandle.RegHandle_LocalMachine)
				return Registry.LocalMachine;
			return null;
		}
		private static void CheckRegistryInitialization()
		{
			// Initialization depends on the configuration key only. If that key stays null, both
			// roots are queried again on every call.
			if ((_configurationRegistryKey == null) && (ServiceProvider != null))
			{
				ILocalRegistry4 locRegistry = ServiceProvider.GetService(typeof(SLocalRegistry)) as ILocalRegistry4;
				if (locRegistry != null)
				{
					// Configuration
					uint localRegistryRootHandle;
					locRegistry.GetLocalRegistryRootEx((uint)__VsLocalRegistryType.RegType_Configuration,
						out localRegistryRootHandle, out _configurationRegistryKeyName);
					_configurationRegistryKey = ToRegistryKey(localRegistryRootHandle);
					if (_configurationRegistryKey == null)
						_configurationRegistryKeyName = null;
					// UserSettings
					locRegistry.GetLocalRegistryRootEx((uint)__VsLocalRegistryType.RegType_UserSettings,
						out localRegistryRootHandle, out _userSettingsRegistryKeyName);
					_userSettingsRegistryKey = ToRegistryKey(localRegistryRootHandle);
					if (_userSettingsRegistryKey == null)
						_userSettingsRegistryKeyName = null;
				}
			}
		}
		//native function causes crash when called from external shell switching off inlining because of issue 123430
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		private static Color AlphaBlend(Color backColor, Color markerColor)
		{
			return Devart.Shell.Compare.ColorProvider.AlphaBlend(backColor, markerColor);
		}

		private static _DTE _dte;
		private static RegistryKey _configurationRegistryKey;
		private static string _configurationRegistryKeyName;
		private static RegistryKey _userSettingsRegistryKey;
		private static string _userSettingsRegistryKeyName;

		/// <summary>
		/// Determines whether [is document reading]. VS changes a lot of properties wnen editor document or tabs backcolor are changed in Tools->Options, so we disable logic until this process is complete.
		/// </summary>
		private static bool _isFontsAndColorsReading;
		private static bool? _isSupportedIDE;
		/// <summary>
		/// Background color.
		/// </summary>
		private static Color _backgroundColor = SystemColors.Window;
	}
}
