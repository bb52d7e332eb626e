using System.Collections.Generic;
using EnvDTE;
using EnvDTE80;
namespace Devart.CodeCompare.Vs
{
	/// <summary>
	/// Provider of VS properties
	/// </summary>
	public static class VsPropertyProvider
	{
		#region private fields

		/// <summary>
		/// Null results are cached too, so a property that is missing once stays missing for the
		/// rest of the session.
		/// </summary>
		private static readonly Dictionary<string, Property> propertiesCache = new Dictionary<string, Property>();

		#endregion

		/// <summary>
		/// Gets the property.
		/// </summary>
		/// <param name="category">The category.</param>
		/// <param name="page"></param>
		/// <param name="propertyName">Name of the property.</param>
		/// <returns></returns>
		public static Property GetProperty(string category, string page, string propertyName)
		{
			string cacheName = GetPropertyCacheName(category, page, propertyName);
            Property property;
			// The key joins the three parts with underscores, e.g.
			// "FontsAndColors_TextEditor_FontsAndColorsItems". Parts that contain underscores can
			// produce the same key.
			if (!propertiesCache.TryGetValue(cacheName, out property))
			{
				DTE2 dte = VsUtils.DTE as DTE2;
				// Without a DTE nothing is cached, so the lookup is tried again on the next call.
				if (dte != null)
				{
					try
					{
						EnvDTE.Properties properties = dte.get_Properties(category, page);
						if (properties.Count > 0)
							property = properties.Item(propertyName);
					}
					catch {}
					propertiesCache.Add(cacheName, property);
				}
			}

			return property;
		}

		/// <summary>
		/// Gets the name of the property cache.
		/// </summary>
		/// <param name="category">The category.</param>
		/// <param name="page"></param>
		/// <param name="propertyName">Name of the property.</param>
		/// <returns></returns>
		private static string GetPropertyCacheName(string category, string page, string propertyName)
		{
			return string.Format("{0}_{1}_{2}", category, page, propertyName);
		}
	}
}
