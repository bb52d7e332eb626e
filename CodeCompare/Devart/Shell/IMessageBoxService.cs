using System.Windows.Forms;

namespace Devart.Shell
{
	/// <summary>Message boxes of the shell.</summary>
	public interface IMessageBoxService
	{
		void ShowMessage(IWin32Window owner, string message);

		/// <summary>Shows a box with the given buttons; returns the index of the button pressed.</summary>
		int ShowCustomMessage(IWin32Window owner, string message, string caption, string[] buttons, int defaultButton, int cancelButton, MessageBoxIcon icon);
	}
}
