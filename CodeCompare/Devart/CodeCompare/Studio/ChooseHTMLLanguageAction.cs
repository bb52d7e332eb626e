/*
 * Fixes the base action's language to the catalog name ".HTM", so IAction.Execute and Latched use
 * it.
 */
using Devart.FileCompare;

namespace Devart.CodeCompare.Studio
{
	public class ChooseHTMLLanguageAction : ChooseSpecificLanguageBaseAction
	{
		// constructors
		public ChooseHTMLLanguageAction(FileCompareControl compareControl)
			: base(compareControl)
		{
		}

		// properties
		public override string Language
		{
			get { return ".HTM"; }
		}
	}
}
