namespace Devart.Activation
{
    /// <summary>Provides parameters for the LicenseActivator class.</summary>
    public class ActivationParameters
    {
        /// <summary>Initializes the ActivationParameters class.</summary>
        /// <param name="activationService">URL of the activation service.</param>
        /// <param name="licenseFolder">The folder with product license information.</param>
        public ActivationParameters(string activationService, string licenseFolder)
        {
            // Both values are stored as given, without validation. The one-argument constructor
            // passes null for the folder.
            SetActivationServiceUrl(activationService);
            SetLicenseFolder(licenseFolder);
        }

        /// <summary>Initializes the ActivationParameters class.</summary>
        /// <param name="activationService">URL of the activation service.</param>
        public ActivationParameters(string activationService) : this(activationService, null)
        {
        }

        /// <summary>Activation service URL.</summary>
        public string ActivationServiceUrl { get; private set; }

        /// <summary>
        /// Internal so the library can change the URL after construction while the public property
        /// stays read-only to callers.
        /// </summary>
        internal void SetActivationServiceUrl(string activationServiceUrl)
        {
            ActivationServiceUrl = activationServiceUrl;
        }

        /// <summary>Gets the folder that stores license information.</summary>
        public string LicenseFolder { get; private set; }

        internal void SetLicenseFolder(string licenseFolder)
        {
            LicenseFolder = licenseFolder;
        }
    }
}
