/*
 * Sets the language this action applies and reports as latched to the catalog name ".JS".
 */
using Devart.FileCompare;

namespace Devart.CodeCompare.Studio
{
	public class ChooseJavaScriptLanguageAction : ChooseSpecificLanguageBaseAction
	{
		// constructors
		public ChooseJavaScriptLanguageAction(FileCompareControl compareControl)
			: base(compareControl)
		{
		}

		// properties
		public override string Language
		{
			get { return ".JS"; }
		}
	}
}
