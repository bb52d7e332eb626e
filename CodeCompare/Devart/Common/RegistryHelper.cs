using Microsoft.Win32;

namespace Devart.Common
{
	/// <summary>
	/// Reads and writes registry values (Mono keeps them per user in ~/.mono/registry). A missing value
	/// reads as an empty string. There is one machine view here, so the 32- and 64-bit reads are the same.
	/// </summary>
	public static class RegistryHelper
	{
		public static string GetHKCUStringValue(string keyPath, string valueName)
		{
			return GetStringValue(Registry.CurrentUser, keyPath, valueName);
		}

		public static string GetHKLM32StringValue(string keyPath, string valueName)
		{
			return GetStringValue(Registry.LocalMachine, keyPath, valueName);
		}

		public static string GetHKLM64StringValue(string keyPath, string valueName)
		{
			return GetStringValue(Registry.LocalMachine, keyPath, valueName);
		}

		/// <summary>
		/// Looks under HKLM, where the callers look for installed programs.
		/// </summary>
		public static bool IsSubKeyExist(string keyPath)
		{
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath, false))
				return key != null;
		}

		public static string[] GetSubKeyNames(string keyPath)
		{
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath, false))
				return key != null ? key.GetSubKeyNames() : new string[0];
		}

		/// <summary>A key path and a subkey path joined with one backslash.</summary>
		public static string Combine(string keyPath, string subKeyPath)
		{
			return string.IsNullOrEmpty(keyPath) ? subKeyPath : keyPath.TrimEnd('\\') + "\\" + subKeyPath.TrimStart('\\');
		}

		public static void SaveUserValue(string keyPath, string valueName, object value)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath))
				key.SetValue(valueName, value);
		}

		public static object LoadUserValue(string keyPath, string valueName)
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath, false))
				return key != null ? key.GetValue(valueName) : null;
		}

		private static string GetStringValue(RegistryKey root, string keyPath, string valueName)
		{
			try
			{
				using (RegistryKey key = root.OpenSubKey(keyPath, false))
				{
					object value = key != null ? key.GetValue(valueName) : null;
					return value != null ? value.ToString() : string.Empty;
				}
			}
			catch (System.Security.SecurityException)
			{
				return string.Empty;
			}
		}
	}
}
