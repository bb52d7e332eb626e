/*
 * Sets the language this action applies and reports as latched to the catalog name ".XML".
 */
using Devart.FileCompare;

namespace Devart.CodeCompare.Studio
{
	public class ChooseXMLLanguageAction : ChooseSpecificLanguageBaseAction
	{
		// constructors
		public ChooseXMLLanguageAction(FileCompareControl compareControl)
			: base(compareControl)
		{
		}

		// properties
		public override string Language
		{
			get { return ".XML"; }
		}
	}
}
