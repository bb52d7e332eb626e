using Devart.Common;
using Devart.Common.IoC;

namespace Devart.CodeCompare
{
	/// <summary>Process-wide services: the root service container, the options and product info.</summary>
	public static class GlobalServices
	{
		private static IocServiceProvider serviceProvider = new IocServiceProvider();
		private static readonly OptionsStorage optionsStorage = new OptionsStorage();

		public static IocServiceProvider ServiceProvider
		{
			get { return serviceProvider; }
			set { serviceProvider = value; }
		}

		public static OptionsStorage OptionsStorage
		{
			get { return optionsStorage; }
		}

		public static IProductInfo ProductInfo { get; set; }
	}
}
