/*
 * Pins the inherited Language to the catalog name ".JAVA", which IAction.Execute applies and
 * Latched checks.
 */
using Devart.FileCompare;

namespace Devart.CodeCompare.Studio
{
	public class ChooseJavaLanguageAction : ChooseSpecificLanguageBaseAction
	{
		// constructors
		public ChooseJavaLanguageAction(FileCompareControl compareControl)
			: base(compareControl)
		{
		}

		// properties
		public override string Language
		{
			get { return ".JAVA"; }
		}
	}
}
