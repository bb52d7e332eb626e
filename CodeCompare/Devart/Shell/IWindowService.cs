using System.Windows.Forms;

namespace Devart.Shell
{
	/// <summary>The shell's windows: the dialog owner, the active window and the document tabs.</summary>
	public interface IWindowService
	{
		event WindowEventHandler WindowActivated;

		event WindowActiveViewChangedEventHandler WindowActiveViewChanged;

		IWin32Window DialogOwner { get; }

		IWindow ActiveWindow { get; set; }

		IDocumentWindow ActiveDocumentWindow { get; }

		int OpenedTabsCount { get; }
	}
}
