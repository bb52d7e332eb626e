using Devart.CodeCompare;

using Devart.Common.IoC;

namespace Devart.FileCompare
{
	/// <summary>
	/// Turns on or off moving the focus to the next pane with Tab (instead of typing a tab).
	/// </summary>
	public class CycleInputFocusByTabAction : IAction, ILatchedAction
	{
		public CycleInputFocusByTabAction()
		{
		}

		public bool Enabled
		{
			get { return true; }
		}

		public bool Latched
		{
			get { return GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>().CycleInputFocusByTab; }
		}

		public string Description
		{
			get { return "Cycle input focus by Tab"; }
		}

		public bool Execute(params object[] args)
		{
			CodeCompareOptions options = GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>();
			options.CycleInputFocusByTab = !options.CycleInputFocusByTab;
			return true;
		}
	}
}
