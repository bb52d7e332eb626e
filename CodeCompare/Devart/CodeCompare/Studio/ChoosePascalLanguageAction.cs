/*
 * Pins the inherited Language to the catalog name ".PAS", which IAction.Execute applies and
 * Latched checks.
 */
using Devart.FileCompare;

namespace Devart.CodeCompare.Studio
{
	public class ChoosePascalLanguageAction : ChooseSpecificLanguageBaseAction
	{
		// constructors
		public ChoosePascalLanguageAction(FileCompareControl compareControl)
			: base(compareControl)
		{
		}

		// properties
		public override string Language
		{
			get { return ".PAS"; }
		}
	}
}
