/*
 * Creates one ResourceManager for the Devart.FileCompare.Resources.Strings resource of this
 * assembly on first use. Each property reads its string from that manager by a key equal to the
 * property's name. Values are fetched on every access and are not cached. Renaming a property
 * without renaming its key in the resource breaks the lookup.
 */
using System.Resources;

namespace Devart.FileCompare.Resources
{
	/// <summary>Strings of the Devart.FileCompare.Resources.Strings resource (each value is its key).</summary>
	internal static class Strings
	{
		/// <summary>
		/// Null until the first read of ResourceManager creates it.
		/// </summary>
		private static ResourceManager resourceManager;

		internal static ResourceManager ResourceManager
		{
			get
			{
				// Later reads reuse the manager created here, so every property below shares one
				// manager.
				if (resourceManager == null)
					resourceManager = new ResourceManager("Devart.FileCompare.Resources.Strings", typeof(Strings).Assembly);
				return resourceManager;
			}
		}

		internal static string AcceptType
		{
			// GetString returns null when the resource set found has no entry for the key, so
			// callers may see null rather than text.
			get { return ResourceManager.GetString("AcceptType"); }
		}

		internal static string BrowseControlTooltip
		{
			get { return ResourceManager.GetString("BrowseControlTooltip"); }
		}

		internal static string ClickHereToDowloadPortableLibrariesText
		{
			get { return ResourceManager.GetString("ClickHereToDowloadPortableLibrariesText"); }
		}

		/// <summary>
		/// Hints come as a title key and a text key read separately. IndependentMismatchHint and
		/// OffTopicHint carry no Text suffix, so key names must be matched exactly as they stand.
		/// </summary>
		internal static string DependentMismatchHintText
		{
			get { return ResourceManager.GetString("DependentMismatchHintText"); }
		}

		internal static string DependentMismatchHintTitle
		{
			get { return ResourceManager.GetString("DependentMismatchHintTitle"); }
		}

		internal static string Description_IgnoreCase
		{
			get { return ResourceManager.GetString("Description_IgnoreCase"); }
		}

		internal static string Description_IgnoreComments
		{
			get { return ResourceManager.GetString("Description_IgnoreComments"); }
		}

		internal static string Description_IgnoreNewLines
		{
			get { return ResourceManager.GetString("Description_IgnoreNewLines"); }
		}

		internal static string Description_IgnoreSpaces
		{
			get { return ResourceManager.GetString("Description_IgnoreSpaces"); }
		}

		internal static string FileNotFoundWarningText
		{
			get { return ResourceManager.GetString("FileNotFoundWarningText"); }
		}

		internal static string FoundSupportedFileTypesText
		{
			get { return ResourceManager.GetString("FoundSupportedFileTypesText"); }
		}

		internal static string InapplicableStructureWarningText
		{
			get { return ResourceManager.GetString("InapplicableStructureWarningText"); }
		}

		internal static string IndependentMismatchHint
		{
			get { return ResourceManager.GetString("IndependentMismatchHint"); }
		}

		internal static string IndependentMismatchHintTitle
		{
			get { return ResourceManager.GetString("IndependentMismatchHintTitle"); }
		}

		internal static string InvalidCodeStructure
		{
			get { return ResourceManager.GetString("InvalidCodeStructure"); }
		}

		internal static string LoadingCoreStatus
		{
			get { return ResourceManager.GetString("LoadingCoreStatus"); }
		}

		internal static string MissingElementHintText
		{
			get { return ResourceManager.GetString("MissingElementHintText"); }
		}

		internal static string MissingElementHintTitle
		{
			get { return ResourceManager.GetString("MissingElementHintTitle"); }
		}

		internal static string NoFileToContentChange
		{
			get { return ResourceManager.GetString("NoFileToContentChange"); }
		}

		internal static string NoStructureNavigationText
		{
			get { return ResourceManager.GetString("NoStructureNavigationText"); }
		}

		internal static string NotWellFormedXmlStructureWarningText
		{
			get { return ResourceManager.GetString("NotWellFormedXmlStructureWarningText"); }
		}

		internal static string OffTopicHint
		{
			get { return ResourceManager.GetString("OffTopicHint"); }
		}

		internal static string OffTopicHintTitle
		{
			get { return ResourceManager.GetString("OffTopicHintTitle"); }
		}

		internal static string SyntaxErrorsStructureWarningText
		{
			get { return ResourceManager.GetString("SyntaxErrorsStructureWarningText"); }
		}

		internal static string UnsupportedFileWarningText
		{
			get { return ResourceManager.GetString("UnsupportedFileWarningText"); }
		}

		internal static string WaitCoreStatus
		{
			get { return ResourceManager.GetString("WaitCoreStatus"); }
		}

		internal static string WarningAskSaveText
		{
			get { return ResourceManager.GetString("WarningAskSaveText"); }
		}
	}
}
