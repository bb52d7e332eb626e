/*
 * Closing-prompt texts, looked up by key in this assembly's Strings resource set each time a
 * property is read.
 */
using System.Resources;

namespace Devart.Shell.Utils
{
	/// <summary>Texts of the closing prompt, read from the Strings resources.</summary>
	public static class Strings
	{
		/// <summary>
		/// ResourceManager.GetString returns the text for the current UI culture, and returns null
		/// if a key is missing.
		/// </summary>
		private static readonly ResourceManager resources = new ResourceManager("Devart.Shell.Utils.Strings", typeof(Strings).Assembly);

		public static string ModifiedDocumentsSaveCCS
		{
			get { return resources.GetString("ModifiedDocumentsSaveCCS"); }
		}

		public static string ModifiedDocumentsSaveTitle
		{
			get { return resources.GetString("ModifiedDocumentsSaveTitle"); }
		}

		public static string ModifiedDocumentsSaveVS
		{
			get { return resources.GetString("ModifiedDocumentsSaveVS"); }
		}

		public static string OpenApplLabel
		{
			get { return resources.GetString("OpenApplLabel"); }
		}
	}
}
