/*
 * Holds a licence's type and user, fixed at construction, with its number and remaining days
 * settable; both expiry flags are derived from the days left.
 */
namespace Devart.Common
{
	/// <summary>A licence held by the product: its type, number, owner and expiry.</summary>
	public sealed class LicenseInfo
	{
		public LicenseInfo(LicenseType licenseType, string userName)
		{
			this.LicenseType = licenseType;
			this.UserName = userName;
		}

		public LicenseType LicenseType { get; private set; }

		public string UserName { get; private set; }

		public string LicenseNumber { get; set; }

		public int DaysBeforeExpired { get; set; }

		public bool IsExpired
		{
			// Free never expires; for example, a Trial with 0 days left is expired and one with 1
			// day left is not.
			get { return this.DaysBeforeExpired <= 0 && this.LicenseType != LicenseType.Free; }
		}

		public bool IsSubscriptionExpired
		{
			get { return this.LicenseType == LicenseType.Subscription && this.IsExpired; }
		}
	}
}
