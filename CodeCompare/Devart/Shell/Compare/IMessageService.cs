using System.Windows.Forms;

namespace Devart.Shell.Compare
{
	/// <summary>Shows messages and prompts to the user.</summary>
	public interface IMessageService
	{
		void ShowMessage(string message);

		void ShowMessage(string message, string caption);

		void ShowMessage(string message, MessageBoxIcon icon);

		void ShowMessage(string message, string caption, MessageBoxIcon icon);

		bool ShowPromptYesNo(string message);

		bool ShowPromptYesNo(string message, string caption);

		/// <summary>Returns a <see cref="DialogResult"/> value as int.</summary>
		int ShowPromptYesNoCancel(string message);

		int ShowPromptYesNoCancel(string message, string caption);

		bool ShowPromptOkCancel(string message, string caption);
	}
}
