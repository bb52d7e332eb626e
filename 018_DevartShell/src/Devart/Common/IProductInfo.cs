using System;

namespace Devart.Common
{
	/// <summary>Identity of the installed product: its version and its named strings.</summary>
	public interface IProductInfo
	{
		Version Version { get; }

		string GetString(ProductInfoString id);
	}
}
