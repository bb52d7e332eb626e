/*
 * Abstract base of the product identity. Subclasses supply the version, license, icon, named
 * strings and images. BuildType is Release unless a subclass overrides it.
 */
using System;
using System.Drawing;

namespace Devart.Common
{
	/// <summary>The base of a product's identity (see <see cref="IProductInfo"/>).</summary>
	public abstract class ProductInfo : IProductInfo
	{
		public abstract Version Version { get; }

		public abstract LicenseInfo CurrentLicense { get; }

		public virtual BuildType BuildType
		{
			get { return BuildType.Release; }
		}

		public abstract Icon Icon { get; }

		public abstract string GetString(ProductInfoString id);

		public abstract Image GetImage(ProductImage image);
	}
}
