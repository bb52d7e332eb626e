using Devart.Common;
using Devart.Common.IoC;

namespace Devart.CodeCompare
{
	/// <summary>Process-wide services: the root service container, the options and product info.</summary>
	public static class GlobalServices
	{
		private static IocServiceProvider serviceProvider = new IocServiceProvider();
		private static readonly OptionsStorage optionsStorage = new OptionsStorage();
		private static IProductInfo productInfo;

		public static IocServiceProvider ServiceProvider
		{
			get { return serviceProvider; }
			set { serviceProvider = value; }
		}

		public static OptionsStorage OptionsStorage
		{
			get { return optionsStorage; }
		}

		/// <summary>
		/// The product info the app's module sets; without one, the one registered in the root container
		/// (as the Visual Studio package registers it).
		/// </summary>
		public static IProductInfo ProductInfo
		{
			get { return productInfo ?? serviceProvider.TryResolve<IProductInfo>(); }
			set { productInfo = value; }
		}
	}
}
