using System;

namespace Devart.Activation
{
    /// <summary>
    /// Allows you to perform common product activation operations via the web service.
    /// </summary>
    public class LicenseActivator
    {
        /// <summary>
        /// Allows you to perform common product activation operations via the web service.
        /// </summary>
        /// <param name="activationParameters">A reference to the ActivationParameters instance with activation parameters.</param>
        public LicenseActivator(ActivationParameters activationParameters)
        {
            // Stored without a null check. A null reference only surfaces when an operation reads
            // ActivationServiceUrl.
            Parameters = activationParameters;
        }

        /// <summary>Gets a reference to the ActivationParameters instance with activation parameters.</summary>
        public ActivationParameters Parameters { get; }

        /// <summary>
        /// Activates the product using the specified product activation key
        /// and other related parameters (machineName, macVersion, hardwareID, etc.) retrieved from the productInfo parameter.
        /// </summary>
        /// <param name="activationKey">Activation key for the product.</param>
        /// <param name="productInfo">An object that implements IProductInfo interface.</param>
        /// <param name="hardwareId">The product hardware ID.</param>
        /// <param name="machineName">The name of a computer on which a product is activated.</param>
        /// <example>
        /// [C#]
        /// <code>
        /// LicenseActivator activator = new LicenseActivator(new ActivationParameters(TestConsts.ActivationService, TestConsts.LicenseFolder));
        /// try {
        ///   string activationKey = "a11b5-c22d2-e33f3-g44h4-i55j5";
        ///   string hardwareId = HardwareIdProvider.GetHardwareId();
        ///   activator.ActivateLicense("a11b5-c22d2-e33f3-g44h4-i55j5", new DAProductInfo(), hardwareId, Environment.MachineName); 
        /// }
        /// catch (ActivationErrorException ex) {
        ///   LicenseActivationError errorStringId;
        ///   if (LicenseActivationError.TryParse(ex.CodeName, out errorStringId))
        ///   {
        ///     switch (errorStringId) {
        ///           case LicenseActivationError.ExceedsActivationLimit:
        ///             //the specified key exceeds the activation limit
        ///             break;
        ///         case LicenseActivationError.InvalidActivationKey:
        ///             //invalid activation key
        ///             break;
        ///         case LicenseActivationError.KeyBlackListed:
        ///             //activation key is blacklisted 
        ///             break;
        ///         case LicenseActivationError.LicenseExpired:
        ///             //license has expired
        ///             break;
        ///         default:
        ///             //an error has occurred during license activation
        ///             break;        
        ///     }
        ///   }
        ///   //an unknown error has occurred
        /// }
        /// catch (Exception ex) {
        ///   //any other error which occurred while connecting to the web service
        /// }
        /// </code>
        /// [VB.NET]
        /// <code>
        /// Dim activator As New LicenseActivator(New ActivationParameters(TestConsts.ActivationService, TestConsts.LicenseFolder))
        /// Try
        ///   Dim activationKey As String = "a11b5-c22d2-e33f3-g44h4-i55j5"
        ///   Dim hardwareId As String = HardwareIdProvider.GetHardwareId()
        ///   activator.ActivateLicense("a11b5-c22d2-e33f3-g44h4-i55j5", New DAProductInfo(), hardwareId, Environment.MachineName)
        /// Catch ex As ActivationErrorException
        ///   Dim errorStringId As LicenseActivationError
        ///   If LicenseActivationError.TryParse(ex.CodeName, errorStringId))
        ///   Then
        ///     Select Case errorStringId
        ///       Case LicenseActivationError.ExceedsActivationLimit
        ///         'the specified key exceeds the activation limit
        ///       Case LicenseActivationError.InvalidActivationKey
        ///         'invalid activation key
        ///       Case LicenseActivationError.KeyBlackListed
        ///         'activation key is blacklisted 
        ///       Case LicenseActivationError.LicenseExpired
        ///         'license has expired
        ///       Case Else
        ///         'an error has occurred during license activation
        ///     End Select
        ///   End If
        ///   'an unknown error has occurred
        /// Catch ex As Exception
        ///   'any other error which occurred while connecting to the web service
        /// End Try
        /// </code>
        /// </example>
        public void ActivateLicense(string activationKey, Common.IProductInfo productInfo, string hardwareId, string machineName)
        {
            // Null and empty hardware IDs are both rejected with ArgumentNullException, before any
            // request is built or sent.
            if (string.IsNullOrEmpty(hardwareId))
            {
                throw new ArgumentNullException(nameof(hardwareId));
            }
            Common.Tracer.WriteInfo("Trying to activate a product");
            // Any failure, including a service fault, reaches the caller as
            // ActivationErrorException. The returned license is not kept.
            UsingService(Parameters.ActivationServiceUrl,
                client => client.GetProductLicenseByRequest(CreateActivationRequest(productInfo, hardwareId, machineName, activationKey)));
            Common.Tracer.WriteInfo("Product was successfully activated");
        }

        /// <summary>
        /// Deactivates the product using the specified product license number and hardware ID.
        /// </summary>
        /// <param name="licenseNumber">Product license number.</param>
        /// <param name="hardwareId">The product hardware ID.</param>
        public void DeactivateLicense(string licenseNumber, string hardwareId)
        {
            if (string.IsNullOrEmpty(hardwareId))
            {
                throw new ArgumentNullException(nameof(hardwareId));
            }
            Common.Tracer.WriteInfo("Trying to deactivate a product");
            UsingService(Parameters.ActivationServiceUrl, client => client.DeactivateProductLicense(new LicensingService.LicenseDeactivationRequest
            {
                LicenseNumber = licenseNumber,
                HardwareID = hardwareId,
            }));
            Common.Tracer.WriteInfo("Product was successfully deactivated");
        }

        /// <summary>
        /// This method allows you to obtain information about the license for a specific product.
        /// </summary>
        /// <param name="productName">The product name.</param>
        /// <param name="licenseNumber">The product license number.</param>
        /// <param name="hardwareId">The product hardware ID.</param>
        /// <param name="cancellationToken">An object that propagates notification that the operation should be canceled.</param>
        /// <returns>LisenseStatus</returns>
        /// <seealso cref="GetLicenseStatusAsync"/>
        public LicensingService.LisenseStatus GetLicenseStatus(string productName, string licenseNumber, string hardwareId, System.Threading.CancellationToken cancellationToken)
        {
            if (string.IsNullOrEmpty(hardwareId))
            {
                throw new ArgumentNullException(nameof(hardwareId));
            }
            // Cancellation is checked only once, here. The remote call cannot be cancelled after
            // it starts.
            cancellationToken.ThrowIfCancellationRequested();
            Common.Tracer.WriteInfo("Trying to check the product license status");
            // Nullable only so the lambda can assign it. UsingService throws on every failure, so
            // Value is read only after the call has returned.
            LicensingService.LisenseStatus? response = null;
            UsingService(Parameters.ActivationServiceUrl, client =>
            {
                response = client.GetProductLicenseStatus(new LicensingService.LicenseStatusRequest
                {
                    LicenseNumber = licenseNumber,
                    HardwareID = hardwareId,
                    ProductName = productName
                });
            });
            Common.Tracer.WriteInfo("Product license status was retrieved");
            return response.Value;
        }

        /// <summary>
        /// Asynchronous version of the GetLicenseStatus method. This method allows you to obtain information about the license for a specific product.
        /// </summary>
        /// <param name="productName">The product name.</param>
        /// <param name="licenseNumber">The product license number.</param>
        /// <param name="hardwareId">The product hardware ID.</param>
        /// <param name="cancellationToken">An object that propagates notification that the operation should be canceled.</param>
        /// <returns>LisenseStatus</returns>
        /// <seealso cref="GetLicenseStatus"/>
        public async System.Threading.Tasks.Task<LicensingService.LisenseStatus> GetLicenseStatusAsync(
            string productName, string licenseNumber, string hardwareId, System.Threading.CancellationToken cancellationToken)
        {
            // Runs the synchronous call on a thread-pool thread. The token is not passed to
            // Task.Run, so cancellation still takes effect only inside GetLicenseStatus, before
            // the request is sent.
            return await System.Threading.Tasks.Task.Run(() => GetLicenseStatus(productName, licenseNumber, hardwareId, cancellationToken));
        }

        /// <summary>
        /// Creates an object which will be sent as a request for product activation.
        /// </summary>
        /// <param name="productInfo">An object that implements IProductInfo interface.</param>
        /// <param name="hardwareId">The product hardware ID.</param>
        /// <param name="machineName">The name of a computer on which a product is activated.</param>
        /// <param name="activationKey">Activation key for the product.</param>
        /// <returns>LicensingService.ActivationRequest</returns>
        public LicensingService.ActivationRequest CreateActivationRequest(Common.IProductInfo productInfo, string hardwareId, string machineName, string activationKey)
        {
            Version version = new Version(productInfo.Version.Major, productInfo.Version.Minor, productInfo.Version.Build); 
            // Names longer than 50 characters are cut to their first 50, so a 60-character name
            // loses its last 10. Null, empty and shorter names pass unchanged.
            const int machineNameMaxLength = 50;
            if (!(string.IsNullOrEmpty(machineName)) && machineName.Length > machineNameMaxLength)
            {
                machineName = machineName.Substring(0, machineNameMaxLength);
            }
            var request = new LicensingService.ActivationRequest
            {
                MachineName = machineName,
                ActivationKey = activationKey,
                HardwareId = hardwareId,
                Product = productInfo.GetString(Common.ProductInfoString.RegistryKeyName),
                Version = version,
                UseMacHID = false // means not using HID, hardwareId will be used instead
            };
            Common.Tracer.WriteInfo("Making an activation request:");
            // The key is masked unless it is empty, so the trace only shows whether a key was
            // supplied.
            Common.Tracer.WriteInfo("  ActivationKey: " + (string.IsNullOrEmpty(request.ActivationKey) ? request.ActivationKey : "***"));
            Common.Tracer.WriteInfo("  HardwareId:    " + request.HardwareId);
            Common.Tracer.WriteInfo("  Product:       " + request.Product);
            Common.Tracer.WriteInfo("  Version:       " + request.Version);
            Common.Tracer.WriteInfo("  UseMacHID:     " + request.UseMacHID);
            return request;
        }

        private void UsingService(string url, Action<LicensingService.DevartLicensingClient> action)
        {
            var client = CreateProxy(url);
            // The failure is held until after the finally block. This way the client is disposed
            // before the error is traced and thrown.
            Exception ex = null;
            try
            {
                action(client);
            }
            catch (System.ServiceModel.EndpointNotFoundException)
            {
                // An unreachable endpoint gets a fixed message, and CodeName is null.
                ex = new ActivationErrorException("Service is not available. Please, contact your administrator");
            }
            catch (System.ServiceModel.FaultException e)
            {
                ex = new ActivationErrorException(e);
            }
            catch (System.ServiceModel.Security.MessageSecurityException e)
            {
                // A fault wrapped in a security exception gets a generic message. Because the
                // message constructor is used, its fault code is not exposed and CodeName stays
                // null.
                if (e.InnerException is System.ServiceModel.FaultException)
                {
                    ex = new ActivationErrorException("An unknown error has occurred while connecting to the activation service");
                }
                else
                {
                    ex = new ActivationErrorException(e);
                }
            }
            catch (Exception e)
            {
                // Every other exception is wrapped too, so this method only ever throws
                // ActivationErrorException.
                ex = new ActivationErrorException(e);
            }
            finally
            {
                // Only clients in the Created or Opened state are disposed. A faulted or already
                // closed client is left as is.
                if (client.State == System.ServiceModel.CommunicationState.Opened || client.State == System.ServiceModel.CommunicationState.Created)
                {
                    ((IDisposable)client).Dispose();
                }
            }

            if (ex != null)
            {
                // Every wrapped failure is traced before being rethrown, so callers need not log
                // it again.
                Common.Tracer.WriteError(ex);
                throw ex;
            }
        }

        private LicensingService.DevartLicensingClient CreateProxy(string url)
        {
            Common.Tracer.WriteInfo("Creating web service client for " + url);
            var endpointAddress = new System.ServiceModel.EndpointAddress(url);
            // Transport security with the credentials carried in the SOAP message. For this mode
            // WCF requires an https URL.
            var wsHttpBinding = new System.ServiceModel.WSHttpBinding(System.ServiceModel.SecurityMode.TransportWithMessageCredential);
            // No transport-level client credential is used; the caller is identified only by the
            // message-level user name.
            wsHttpBinding.Security.Transport.ClientCredentialType = System.ServiceModel.HttpClientCredentialType.None;
            wsHttpBinding.Security.Message.ClientCredentialType = System.ServiceModel.MessageCredentialType.UserName;
            // The contract is taken from the service interface, so the endpoint exposes every
            // operation the client calls.
            var contract = System.ServiceModel.Description.ContractDescription.GetContract(typeof(LicensingService.DevartLicensing));
            var endpoint = new System.ServiceModel.Description.ServiceEndpoint(contract, wsHttpBinding, endpointAddress);
            // Carries the user name credentials set below with each message.
            endpoint.EndpointBehaviors.Add(new System.ServiceModel.Description.ClientCredentials());

            var serviceProxy = new LicensingService.DevartLicensingClient(endpoint); 

            serviceProxy.ClientCredentials.UserName.UserName = @"TestActivationUser";
            serviceProxy.ClientCredentials.UserName.Password = @"TestActivationUser";

            return serviceProxy;
        }
    }
}
