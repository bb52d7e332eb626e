/*
 * Sets the language this action applies and reports as latched to the catalog name ".SQL".
 */
using Devart.FileCompare;

namespace Devart.CodeCompare.Studio
{
	public class ChooseSQLLanguageAction : ChooseSpecificLanguageBaseAction
	{
		// constructors
		public ChooseSQLLanguageAction(FileCompareControl compareControl)
			: base(compareControl)
		{
		}

		// properties
		public override string Language
		{
			get { return ".SQL"; }
		}
	}
}
