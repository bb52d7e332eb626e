/*
 * Pins the inherited Language to the catalog name ".BAS", which IAction.Execute applies and
 * Latched then checks.
 */
using Devart.FileCompare;

namespace Devart.CodeCompare.Studio
{
	public class ChooseVisualBasicLanguageAction : ChooseSpecificLanguageBaseAction
	{
		// constructors
		public ChooseVisualBasicLanguageAction(FileCompareControl compareControl)
			: base(compareControl)
		{
		}

		// properties
		public override string Language
		{
			get { return ".BAS"; }
		}
	}
}
