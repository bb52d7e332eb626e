/*
 * Registers itself with Application.AddMessageFilter on construction. For each message the
 * thread's loop pre-filters, it raises Keyboard or Mouse with the target window handle when the
 * message number lies in the matching range.
 */
using System.Windows.Forms;

namespace Devart.Shell.TextCompare
{
	/// <summary>Watches the thread's keyboard and mouse messages and tells of each.</summary>
	public sealed class TextMessageFilter : IMessageFilter
	{
		private const int WM_KEYFIRST = 0x0100, WM_KEYLAST = 0x0109, WM_MOUSEFIRST = 0x0200, WM_MOUSELAST = 0x020E;

		public readonly TextInputSource Keyboard = new TextInputSource();
		public readonly TextInputSource Mouse = new TextInputSource();

		public TextMessageFilter()
		{
			Application.AddMessageFilter(this);
		}

		public bool PreFilterMessage(ref Message m)
		{
			if (m.Msg >= WM_KEYFIRST && m.Msg <= WM_KEYLAST)
				Keyboard.Raise(m.HWnd);
			else if (m.Msg >= WM_MOUSEFIRST && m.Msg <= WM_MOUSELAST)
				Mouse.Raise(m.HWnd);
			// Returning false lets every message be dispatched as usual, so the filter only
			// observes.
			return false;
		}
	}
}
