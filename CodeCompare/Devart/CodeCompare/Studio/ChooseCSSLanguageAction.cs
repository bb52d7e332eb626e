/*
 * Fixes the base action's language to the catalog name ".CSS", so IAction.Execute and Latched use
 * it.
 */
using Devart.FileCompare;

namespace Devart.CodeCompare.Studio
{
	public class ChooseCSSLanguageAction : ChooseSpecificLanguageBaseAction
	{
		// constructors
		public ChooseCSSLanguageAction(FileCompareControl compareControl)
			: base(compareControl)
		{
		}

		// properties
		public override string Language
		{
			get { return ".CSS"; }
		}
	}
}
