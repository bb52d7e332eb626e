/*
 * Fixes the base action's language to the catalog name ".PHP", so IAction.Execute and Latched use
 * it.
 */
using Devart.FileCompare;

namespace Devart.CodeCompare.Studio
{
	public class ChoosePHPLanguageAction : ChooseSpecificLanguageBaseAction
	{
		// constructors
		public ChoosePHPLanguageAction(FileCompareControl compareControl)
			: base(compareControl)
		{
		}

		// properties
		public override string Language
		{
			get { return ".PHP"; }
		}
	}
}
