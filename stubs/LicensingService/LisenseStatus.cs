// Stands in for a data contract of the licensing web service: the status of a licence.
using System.Runtime.Serialization;

namespace Devart.Activation.LicensingService
{
	[DataContract]
	public enum LisenseStatus
	{
		[EnumMember]
		Active,
		[EnumMember]
		Disabled
	}
}
