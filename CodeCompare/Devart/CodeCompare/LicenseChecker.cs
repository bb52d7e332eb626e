/*
 * Decides whether a pro feature may be used and when to show licensing UI, based on the current
 * license type and a status value read from the global product info. CheckLicense returns whether
 * the feature is allowed. When it shows the dialog, it first records the requested feature bits in
 * a per-user registry mask. CheckLicenseUpdate may show the license form, and remembers in the
 * registry a date derived from the status. Both read the low 16 bits of LaysenseStatus, which
 * CheckLicenseUpdate uses as a number of days.
 */
using System;
using System.Windows.Forms;
using System.Globalization;

using Devart.Common;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.Interfaces;

namespace Devart.CodeCompare
{
    public class LicenseChecker : ILicenseChecker
    {
        /// <summary>
        /// Set once CheckLicenseUpdate ends with an OK result; after that, further calls return
        /// true at once for this instance.
        /// </summary>
        private bool isLicenseShown;

        public LicenseChecker()
        {
        }

        /// <summary>
        /// Returns true only for an unexpired Professional license or a trial whose status is still
        /// positive; every other license type returns false. For such a trial, the dialog still
        /// appears when the feature's bits are missing from the stored mask, yet the result stays
        /// true.
        /// </summary>
        public bool CheckLicense(ProFeature feature)
        {
            bool showLicenseForm = false;
            bool laysense = false;

            CodeCompareProductInfo productInfo = GlobalServices.ProductInfo as CodeCompareProductInfo;

            if (productInfo.CurrentLicense.LicenseType == LicenseType.Professional)
            {
                showLicenseForm = productInfo.CurrentLicense.IsExpired;
                laysense = !showLicenseForm;
            }
            else if (productInfo.CurrentLicense.LicenseType == LicenseType.Trial)
            {
                if (!ISLaysenseExpired())
                {
                    ProFeature licFunctionality = LicensedFunctionality;
                    showLicenseForm = !FeatureIncludes(licFunctionality, feature);
                    laysense = true;
                }
                else
                {
					showLicenseForm = true;
					laysense = false;
                }
            }
            else if (productInfo.CurrentLicense.LicenseType == LicenseType.Shareware)
            {
                showLicenseForm = true;
                laysense = false;
            }
            // ProFeature.None never shows the dialog or writes the mask. Otherwise the feature is
            // ORed into the stored mask, e.g. stored 1 with feature 2 saves 3, so a later trial
            // call for that feature passes FeatureIncludes without the dialog.
            if (!ProFeature.None.Equals(feature) && showLicenseForm)
            {
                ProFeature licFunctionality = LicensedFunctionality;
                if (!FeatureIncludes(licFunctionality, feature))
                {
                    licFunctionality |= feature;
                    RegistryHelper.SaveUserValue(ProductPaths.RegistryKey, "LicensedFunctionality", (int)licFunctionality);
                }
                LicenseDialog.Show();
            }
            return laysense;
        }

        /// <summary>
        /// result starts as OK, so when no form is needed the method still marks the check as
        /// shown, saves the date and returns true.
        /// </summary>
        public bool CheckLicenseUpdate()
        {
            if (isLicenseShown)
                return true;

            DialogResult result = DialogResult.OK;

            CodeCompareProductInfo productInfo = GlobalServices.ProductInfo as CodeCompareProductInfo;
            DateTime lastLicenseCheckTime = DateTime.MinValue;

            // A missing or unparsable stored value leaves lastLicenseCheckTime at
            // DateTime.MinValue, so any real date compares greater.
            object lastLicenseCheckString = RegistryHelper.LoadUserValue(ProductPaths.RegistryKey, "LastLicenseCheckTime");
            if (lastLicenseCheckString != null)
                DateTime.TryParse(lastLicenseCheckString.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out lastLicenseCheckTime);

            DateTime ladateTo = DateTime.MinValue;
            // A status of 10 makes ladateTo ten days from now; a status of 0 leaves it at
            // MinValue, which is then what gets saved.
            int lastatus = (int)((ILaysenseInfo)GlobalServices.ProductInfo).LaysenseStatus & 0xFFFF;

            if (lastatus > 0)
            {
                ladateTo = DateTime.Now;
                ladateTo = ladateTo.AddDays(lastatus);
            }

            if (productInfo.LicenseSpecified)
            {
                LicenseType licenseType = productInfo.CurrentLicense.LicenseType;
                if (licenseType == LicenseType.Trial && lastatus == 0)
                {//trial is expired
                    result = LicenseForm.Show(productInfo, LicenseType.Professional);
                }
                else if (licenseType == LicenseType.Professional && productInfo.PaidLicense.IsExpired)
                {
                    result = LicenseForm.Show(productInfo, LicenseType.Professional);
                }
                else if (licenseType == LicenseType.Shareware && (ladateTo.Date > lastLicenseCheckTime) && lastatus > 0)
                {
                    result = LicenseForm.Show(productInfo, LicenseType.Trial);
                }
            }
            else
            {
                // With no license specified, a form is always shown: Professional when the status
                // is 0, Trial otherwise.
                if (lastatus == 0)
                {
                    result = LicenseForm.Show(productInfo, LicenseType.Professional);
                }
                else
                {
                    result = LicenseForm.Show(productInfo, LicenseType.Trial);
                }
            }
            if (result == DialogResult.OK)
            {
                isLicenseShown = true;
                // Written with the invariant culture so the invariant parse above can read it
                // back.
                RegistryHelper.SaveUserValue(ProductPaths.RegistryKey, "LastLicenseCheckTime"
                    , ladateTo.ToString("d", CultureInfo.InvariantCulture));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Validates with argument 15 before reading the status; low 16 bits of zero count as
        /// expired.
        /// </summary>
        private static bool ISLaysenseExpired()
        {
            ILaysenseInfo laysenseInfo = (ILaysenseInfo)GlobalServices.ProductInfo;
            laysenseInfo.ValidateLaysense(15);
            if ((laysenseInfo.LaysenseStatus & 0xFFFF) > 0)
                return false;

            return true;
        }

        /// <summary>
        /// True only when every bit of feature is set in licFeature, so ProFeature.None always
        /// passes.
        /// </summary>
        private bool FeatureIncludes(ProFeature licFeature, ProFeature feature)
        {
            return (licFeature & feature) == feature;
        }

        private ProFeature LicensedFunctionality
        {
            get
            {
                // A missing value, or one not stored as an int, yields None.
                int? intValue = RegistryHelper.LoadUserValue(ProductPaths.RegistryKey, "LicensedFunctionality") as int?;
                if (!intValue.HasValue)
                    return ProFeature.None;

                return (ProFeature)intValue.Value;
            }
        }
    }
}
