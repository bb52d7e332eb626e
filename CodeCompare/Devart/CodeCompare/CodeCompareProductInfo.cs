using System;
using System.Drawing;
using System.Reflection;
using Devart.Common;
using Devart.Shell.Interfaces;

namespace Devart.CodeCompare
{
    /// <summary>
    /// Identity and licence state of the installed product. No licence key exists here, so no
    /// licence is specified, the current licence is the free one and no trial days remain.
    /// </summary>
    public class CodeCompareProductInfo : ProductInfo, ILaysenseInfo
    {
        private LicenseInfo currentLicense = new LicenseInfo(LicenseType.Free, string.Empty);

        public override Version Version
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version; }
        }

        /// <summary>The full version for display, such as "5.5.11.0".</summary>
        public string FullVersionStr
        {
            get { return this.Version.ToString(); }
        }

        public bool LicenseSpecified
        {
            get { return false; }
        }

        public override LicenseInfo CurrentLicense
        {
            get { return this.currentLicense; }
        }

        /// <summary>The paid licence; without one, the current licence.</summary>
        public LicenseInfo PaidLicense
        {
            get { return this.currentLicense; }
        }

        public int LaysenseStatus
        {
            get { return 0; }
        }

        public void ValidateLaysense(int days)
        {
        }

        public void SetLicense(LicenseType licenseType, string userName)
        {
            this.currentLicense = new LicenseInfo(licenseType, userName);
        }

        /// <summary>Product names are the assembly's name; other strings are empty.</summary>
        public override string GetString(ProductInfoString id)
        {
            switch (id)
            {
                case ProductInfoString.Product:
                case ProductInfoString.ProductName:
                case ProductInfoString.ShortProductName:
                case ProductInfoString.ShortDisplayName:
                case ProductInfoString.RegistryKeyName:
                    return Assembly.GetExecutingAssembly().GetName().Name;
                case ProductInfoString.VersionString:
                case ProductInfoString.FileVersion:
                    return this.Version.ToString();
                default:
                    return string.Empty;
            }
        }

        /// <summary>The application's icon.</summary>
        public override Icon Icon
        {
            get { return Icon.ExtractAssociatedIcon(Assembly.GetExecutingAssembly().Location); }
        }

        /// <summary>An offered update is shown only when it is newer.</summary>
        public bool AlwaysShowUpdate
        {
            get { return false; }
        }

        /// <summary>The application's icon as a bitmap.</summary>
        public override Image GetImage(ProductImage image)
        {
            Icon icon = this.Icon;
            return icon != null ? icon.ToBitmap() : null;
        }
    }
}
