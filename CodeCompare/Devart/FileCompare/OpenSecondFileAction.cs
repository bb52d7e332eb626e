namespace Devart.FileCompare
{
	/// <summary>Chooses the file of the second pane.</summary>
	public class OpenSecondFileAction : OpenFileAction
	{
		public OpenSecondFileAction(FileCompareControl compareControl)
			: base(compareControl, 1)
		{
		}
	}
}
