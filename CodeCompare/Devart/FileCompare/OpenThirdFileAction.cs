namespace Devart.FileCompare
{
	/// <summary>Chooses the file of the third pane.</summary>
	public class OpenThirdFileAction : OpenFileAction
	{
		public OpenThirdFileAction(FileCompareControl compareControl)
			: base(compareControl, 2)
		{
		}
	}
}
