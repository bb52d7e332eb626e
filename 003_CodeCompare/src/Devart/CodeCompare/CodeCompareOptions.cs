namespace Devart.CodeCompare
{
	/// <summary>General options of the comparison app.</summary>
	public class CodeCompareOptions
	{
		/// <summary>Tab in a compare pane moves the focus to the next pane instead of typing a tab.</summary>
		public bool CycleInputFocusByTab { get; set; }
	}
}
