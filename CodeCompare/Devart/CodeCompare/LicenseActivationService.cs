/*
 * Handles license activation, deactivation and status queries against an activation service whose
 * address comes from the current user's registry, or a built-in default. Each call builds a new
 * LicenseActivator from the shared parameters and passes the hardware ID and machine name, which
 * are looked up on first use and then cached. The background status check warns the user when the
 * service reports the license as disabled.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Devart.Activation;
using LicensingService = Devart.Activation.LicensingService;
using Devart.Common;

namespace Devart.CodeCompare
{
	public class LicenseActivationService
	{
		private string _hardwareId;
		private string _machineName;
		private ActivationParameters _activationParameters;

		public LicenseActivationService()
		{
			string activationServiceURL = RegistryHelper.GetHKCUStringValue(ProductPaths.RegistryKey, "ActivationServiceURL");
			// A missing or empty registry value counts as unset, so the built-in address is used
			// instead.
			if (string.IsNullOrEmpty(activationServiceURL))
				activationServiceURL = "http://activation.example";

			_activationParameters = new ActivationParameters(activationServiceURL);
		}

		public string HardwareId
		{
			get
			{
				// An empty result is not cached, so if no ID is found, the registry is read again
				// on the next access.
				if (string.IsNullOrEmpty(_hardwareId))
					_hardwareId = GetHardwareId();
				return _hardwareId;
			}
		}

		public string MachineName
		{
			get
			{
				if (string.IsNullOrEmpty(_machineName))
					_machineName = GetMachineName();
				return _machineName;
			}
		}

		public void ActivateLicense(string licenseKey)
		{
			var licenseActivator = new LicenseActivator(_activationParameters);
			licenseActivator.ActivateLicense(licenseKey, GlobalServices.ProductInfo, HardwareId, MachineName);
		}

		public void DeactivateLicense(string licenseNumber)
		{
			var licenseActivator = new LicenseActivator(_activationParameters);
			licenseActivator.DeactivateLicense(licenseNumber, HardwareId);
		}

		public LicensingService.LisenseStatus GetLicenseStatus(string licenseNumber)
		{
			var licenseActivator = new LicenseActivator(_activationParameters);
			return licenseActivator.GetLicenseStatus("CodeCompare", licenseNumber, HardwareId, CancellationToken.None);
		}

		public async System.Threading.Tasks.Task<LicensingService.LisenseStatus> GetLicenseStatusAsync(string licenseNumber)
		{
			var licenseActivator = new LicenseActivator(_activationParameters);
			return await licenseActivator.GetLicenseStatusAsync("CodeCompare", licenseNumber, HardwareId, CancellationToken.None);
		}

		/// <summary>
		/// Callers of this async void method cannot await it or observe its exceptions, so every
		/// failure, including cancellation, is caught and traced below.
		/// </summary>
		public async void CheckLicenseStatusAsync(string licenseNumber, CancellationToken cancellationToken)
		{
			LicenseActivator licenseActivator = new LicenseActivator(_activationParameters);
			try
			{
				var licenseStatus = await licenseActivator.GetLicenseStatusAsync("CodeCompare", licenseNumber, HardwareId, cancellationToken);
				if (licenseStatus == LicensingService.LisenseStatus.Disabled)
				{
					MessageBox.Show(Resources.Strings.LicenseDeactivated, Resources.Strings.Information, MessageBoxButtons.OK, MessageBoxIcon.Stop);
					var productInfo = GlobalServices.ProductInfo as CodeCompareProductInfo;

					var dialogResult = LicenseForm.Show(productInfo, LicenseType.Trial);
					// Any result other than OK, such as closing the form, drops the product to a
					// Free license but keeps the paid license's user name.
					if (dialogResult != DialogResult.OK)
						productInfo.SetLicense(LicenseType.Free, productInfo.PaidLicense.UserName);
				}
			}
			catch (Exception e)
			{
				Tracer.WriteError(e);
			}
		}

		private static string GetHardwareId()
		{
			string md5ProductKey = RegistryHelper.GetHKCUStringValue(ProductPaths.RegistryKey, string.Empty);
			Guid productKey;
			// Only a value that parses as a GUID is used, and it is normalized to uppercase
			// hyphenated form, so different spellings of the same key give the same ID.
			if (!string.IsNullOrEmpty(md5ProductKey) && Guid.TryParse(md5ProductKey, out productKey))
				return productKey.ToString("D").ToUpperInvariant();

			return string.Empty;
		}

		private static string GetMachineName()
		{
			try
			{
				return Environment.MachineName;
			}
			catch (Exception e)
			{
				// If the name cannot be read, the error is traced and an empty name is returned
				// instead of an exception.
				Tracer.WriteError(e);
			}
			return string.Empty;
		}
	}
}
