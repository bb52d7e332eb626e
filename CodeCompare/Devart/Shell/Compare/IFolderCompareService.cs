namespace Devart.Shell.Compare
{
	/// <summary>
	/// Opens a folder comparison; the close handler runs when that comparison closes.
	/// </summary>
	public interface IFolderCompareService
	{
		bool Compare(CodeCompareCloseHandler closeHandler, string folderPath1, string folderPath2, string title1, string title2);

		void ShowOptionDialog(string navigateTo);
	}
}
