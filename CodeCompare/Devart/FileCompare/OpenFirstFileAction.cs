namespace Devart.FileCompare
{
	/// <summary>Chooses the file of the first pane.</summary>
	public class OpenFirstFileAction : OpenFileAction
	{
		public OpenFirstFileAction(FileCompareControl compareControl)
			: base(compareControl, 0)
		{
		}
	}
}
