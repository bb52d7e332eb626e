// Stands in for a data contract of the licensing web service: the licence a successful
// activation returns (never returned here).
using System.Runtime.Serialization;

namespace Devart.Activation.LicensingService
{
	[DataContract]
	public class ProductLicense
	{
	}
}
