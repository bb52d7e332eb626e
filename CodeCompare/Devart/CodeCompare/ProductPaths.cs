using System;
using System.IO;

namespace Devart.CodeCompare
{
    /// <summary>Where the product keeps its settings: a registry key and a per-user folder.</summary>
    public static class ProductPaths
    {
        /// <summary>The app's assembly name.</summary>
        private static readonly string ProductName = typeof(ProductPaths).Assembly.GetName().Name;

        public static string RegistryKey
        {
            get { return @"Software\" + ProductName; }
        }

        public static string UserAppDataFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ProductName); }
        }
    }
}
