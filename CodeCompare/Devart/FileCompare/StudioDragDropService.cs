using System.Windows.Forms;

namespace Devart.FileCompare
{
	/// <summary>
	/// Lets a file be dropped onto a pane of a file comparison: the pane then compares that file.
	/// </summary>
	public class StudioDragDropService
	{
		public void RegisterTarget(Control target, FileCompareControl compareControl, FileCompareUnit unit)
		{
			target.AllowDrop = true;
			target.DragEnter += delegate(object sender, DragEventArgs e)
			{
				e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
			};
			target.DragDrop += delegate(object sender, DragEventArgs e)
			{
				string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
				if (files != null && files.Length > 0)
					compareControl.ActionService.GetAction<BrowseAction>().Execute(unit, files[0], false);
			};
		}
	}
}
