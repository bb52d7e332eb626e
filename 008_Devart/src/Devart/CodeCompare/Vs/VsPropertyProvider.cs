/*
 * Looks up DTE Tools Options properties by category, page and name, and caches each result under a
 * backslash-joined key such as "Environment\FontsAndColors\Items".
 */
using System.Collections.Generic;
using EnvDTE;
using EnvDTE80;

namespace Devart.CodeCompare.Vs
{
	public static class VsPropertyProvider
	{
		private static readonly Dictionary<string, Property> s_PropertiesCache = new Dictionary<string, Property>();

		public static EnvDTE.Property GetProperty(string category, string page, string propertyName)
		{
			string key = GetPropertyKey(category, page, propertyName);
			if (!s_PropertiesCache.TryGetValue(key, out Property value))
			{
				if (VsUtils.DTE is DTE2 dte2)
				{
					try
					{
						var properties = dte2[category, page];
						if (properties.Count > 0)
							value = properties.Item(propertyName);
					}
					catch
					{
						//cannot be parsed
					}

					// A null result is cached too, so a failed or empty lookup is not retried;
					// nothing is cached when DTE is not a DTE2.
					s_PropertiesCache.Add(key, value);
				}
			}

			return value;
		}

		private static string GetPropertyKey(string category, string page, string propertyName)
		{
			return string.Format("{0}\\{1}\\{2}", category, page, propertyName);
		}
	}
}
