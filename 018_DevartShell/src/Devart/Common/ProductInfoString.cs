namespace Devart.Common
{
	/// <summary>Keys of the product's named strings.</summary>
	public enum ProductInfoString
	{
		SupportUrl
	}
}
