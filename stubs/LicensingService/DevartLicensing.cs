// Stands in for the service contract of the maker's licensing web service (activation,
// deactivation and status of licences). The service itself is not reachable from here: the
// client's endpoint (http://activation.example) never answers, so every request is refused.
using System.ServiceModel;

namespace Devart.Activation.LicensingService
{
	[ServiceContract(Name = "DevartLicensing")]
	public interface DevartLicensing
	{
		[OperationContract]
		LisenseStatus GetProductLicenseStatus(LicenseStatusRequest request);

		[OperationContract]
		ProductLicense GetProductLicense(string activationKey, string hardwareID, string product, string edition, System.Version version);

		[OperationContract]
		ProductLicense GetProductLicenseByRequest(ActivationRequest request);

		[OperationContract]
		void DeactivateProductLicense(LicenseDeactivationRequest request);
	}
}
