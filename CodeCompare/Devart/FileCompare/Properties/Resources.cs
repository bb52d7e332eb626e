/*
 * Creates one ResourceManager for the Devart.FileCompare.Properties.Resources resource of this
 * assembly on first use. Each string property then looks up its key through that manager on every
 * read.
 */
using System.Resources;

namespace Devart.FileCompare.Properties
{
	/// <summary>Strings of the Devart.FileCompare.Properties.Resources resource (each value is its key).</summary>
	internal static class Resources
	{
		private static ResourceManager resourceManager;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceManager == null)
					resourceManager = new ResourceManager("Devart.FileCompare.Properties.Resources", typeof(Resources).Assembly);
				return resourceManager;
			}
		}

		internal static string ElementContentsChanged
		{
			// GetString returns null when the resource set found has no entry for this key.
			get { return ResourceManager.GetString("ElementContentsChanged"); }
		}

		internal static string Str102_HelpActionDescription
		{
			get { return ResourceManager.GetString("Str102_HelpActionDescription"); }
		}

		internal static string Str105_OpenHelpTestErrMsg
		{
			get { return ResourceManager.GetString("Str105_OpenHelpTestErrMsg"); }
		}
	}
}
