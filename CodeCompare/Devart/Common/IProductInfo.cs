using System;
using System.Drawing;

namespace Devart.Common
{
	/// <summary>Identity of the installed product: its version and its named strings.</summary>
	public interface IProductInfo
	{
		Version Version { get; }

		LicenseInfo CurrentLicense { get; }

		BuildType BuildType { get; }

		Icon Icon { get; }

		string GetString(ProductInfoString id);

		Image GetImage(ProductImage image);
	}
}
