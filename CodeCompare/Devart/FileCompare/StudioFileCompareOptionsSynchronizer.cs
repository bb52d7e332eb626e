using Devart.CodeCompare;
using Devart.Shell.Compare;

namespace Devart.FileCompare
{
	/// <summary>
	/// Brings changes of the app's file comparison options (the options page) into an open
	/// comparison; it stops listening when the comparison is closed.
	/// </summary>
	public sealed class StudioFileCompareOptionsSynchronizer
	{
		private readonly FileCompareControl compareControl;

		public StudioFileCompareOptionsSynchronizer(FileCompareControl compareControl)
		{
			this.compareControl = compareControl;
			FileCompareOptions options = GlobalServices.OptionsStorage.GetOptions<FileCompareOptions>();
			options.OptionChanged += Options_OptionChanged;
			compareControl.Disposed += delegate { options.OptionChanged -= Options_OptionChanged; };
		}

		private void Options_OptionChanged(object sender, CompareOptionsChangeEventArgs e)
		{
			this.compareControl.CheckGlobalOptionsChanges();
		}
	}
}
