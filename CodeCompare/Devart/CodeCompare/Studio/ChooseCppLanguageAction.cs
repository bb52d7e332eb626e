/*
 * Sets the language this action applies and reports as latched to the catalog name ".C++".
 */
using Devart.FileCompare;

namespace Devart.CodeCompare.Studio
{
	public class ChooseCppLanguageAction : ChooseSpecificLanguageBaseAction
	{
		// constructors
		public ChooseCppLanguageAction(FileCompareControl compareControl)
			: base(compareControl)
		{
		}

		// properties
		public override string Language
		{
			get { return ".C++"; }
		}
	}
}
