// Stands in for a data contract of the licensing web service: a deactivation request.
using System.Runtime.Serialization;

namespace Devart.Activation.LicensingService
{
	[DataContract]
	public class LicenseDeactivationRequest
	{
		[DataMember]
		public string LicenseNumber { get; set; }

		[DataMember]
		public string HardwareID { get; set; }
	}
}
