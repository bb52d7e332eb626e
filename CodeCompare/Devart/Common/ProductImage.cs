namespace Devart.Common
{
	/// <summary>Images of the product.</summary>
	public enum ProductImage
	{
		Application,
		IconLarge
	}
}
