// Stands in for a data contract of the licensing web service: a licence status query.
using System.Runtime.Serialization;

namespace Devart.Activation.LicensingService
{
	[DataContract]
	public class LicenseStatusRequest
	{
		[DataMember]
		public string LicenseNumber { get; set; }

		[DataMember]
		public string HardwareID { get; set; }

		[DataMember]
		public string ProductName { get; set; }
	}
}
