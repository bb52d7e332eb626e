namespace Devart.Shell.Compare
{
	/// <summary>Tells whether a licensed feature may be used.</summary>
	public interface ILicenseChecker
	{
		bool CheckLicense(ProFeature feature);

		bool CheckLicenseUpdate();
	}
}
