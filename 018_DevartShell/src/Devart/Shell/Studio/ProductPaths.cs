using System;
using System.IO;
using System.Windows.Forms;

namespace Devart.Shell.Studio
{
	/// <summary>Where the product keeps its settings: a registry key and a per-user folder.</summary>
	public static class ProductPaths
	{
		public static string RegistryKey
		{
			get { return @"Software\" + Application.ProductName; }
		}

		public static string UserAppDataFolder
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Application.ProductName); }
		}
	}
}
