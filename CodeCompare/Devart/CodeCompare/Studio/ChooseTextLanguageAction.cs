/*
 * Fixes the base action's language to the catalog name ".TXT", so IAction.Execute and Latched use
 * it.
 */
using Devart.FileCompare;

namespace Devart.CodeCompare.Studio
{
	public class ChooseTextLanguageAction : ChooseSpecificLanguageBaseAction
	{
		// constructors
		public ChooseTextLanguageAction(FileCompareControl compareControl)
			: base(compareControl)
		{
		}

		// properties
		public override string Language
		{
			get { return ".TXT"; }
		}
	}
}
