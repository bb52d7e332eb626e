namespace Devart.Common
{
	/// <summary>Keys of the product's named strings.</summary>
	public enum ProductInfoString
	{
		SupportUrl,
		RegistryKeyName,
		Product,
		ProductName,
		ShortProductName,
		ShortDisplayName,
		ShortEditionName,
		FileVersion,
		VersionString,
		FreeLicense
	}
}
