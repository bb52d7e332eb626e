/*
 * Pins the inherited Language to the catalog name ".C#", which IAction.Execute applies and Latched
 * checks.
 */
using Devart.FileCompare;

namespace Devart.CodeCompare.Studio
{
	public class ChooseCSharpLanguageAction : ChooseSpecificLanguageBaseAction
	{
		// constructors
		public ChooseCSharpLanguageAction(FileCompareControl compareControl)
			: base(compareControl)
		{
		}

		// properties
		public override string Language
		{
			get { return ".C#"; }
		}
	}
}
