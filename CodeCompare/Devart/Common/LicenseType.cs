namespace Devart.Common
{
	/// <summary>Kinds and states of a product licence.</summary>
	public enum LicenseType
	{
		Free,
		Trial,
		Professional,
		Subscription,
		PayPal,
		Shareware,
		Expired,
		Invalid,
		Unlicensed
	}
}
