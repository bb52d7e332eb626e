using System.Windows.Forms;

namespace Devart.Shell.Compare
{
	/// <summary>Subclasses the process's main window and tells the listener of its close, activation and end.</summary>
	internal sealed class MainWindowHook : NativeWindow
	{
		private const int WM_DESTROY = 0x0002, WM_ACTIVATE = 0x0006, WM_CLOSE = 0x0010;

		private readonly AppCloseListener listener;

		public MainWindowHook(AppCloseListener listener)
		{
			this.listener = listener;
		}

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_CLOSE && listener.OnMainWindowClose())
				return;
			if (m.Msg == WM_ACTIVATE && m.WParam != System.IntPtr.Zero)
				listener.OnMainWindowActivating();
			if (m.Msg == WM_DESTROY)
				listener.OnMainWindowDestroyed();
			base.WndProc(ref m);
		}
	}
}
