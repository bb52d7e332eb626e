/*
 * Reports the action as latched when the editors' shared language is the one named by Language.
 */
using Devart.Common.IoC;
using Devart.FileCompare;

namespace Devart.CodeCompare.Studio
{
	/// <summary>Internal class</summary>
	public class ChooseSpecificLanguageBaseAction : ChooseLanguageAction, IAction, ILatchedAction
	{
		// constructors
		public ChooseSpecificLanguageBaseAction(FileCompareControl compareControl)
			: base(compareControl)
		{
		}

		// ILatchedAction members
		public bool Latched
		{
			get
			{
				int activeIndex = CurrentLanguageIndex;
				// A result of -1, meaning mixed or unsupported editors, short-circuits before
				// LanguageList is indexed.
				return activeIndex != -1 && LanguageList[activeIndex] == Language;
			}
		}
	}
}
