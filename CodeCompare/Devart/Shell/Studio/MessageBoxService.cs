/*
 * Shows message boxes. The custom box is a form built on the spot, with a label above a row of the
 * caller's buttons, and it returns the index of the button that was clicked.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Shell.Studio
{
	/// <summary>Message boxes; custom ones are built with the caller's buttons.</summary>
	public sealed class MessageBoxService : IMessageBoxService
	{
		public void ShowMessage(IWin32Window owner, string message)
		{
			// The product name is used as the caption.
			MessageBox.Show(owner, message, Application.ProductName);
		}

		public int ShowCustomMessage(IWin32Window owner, string message, string caption, string[] buttons, int defaultButton, int cancelButton, MessageBoxIcon icon)
		{
			using (Form form = new Form())
			{
				form.Text = caption ?? Application.ProductName;
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.StartPosition = FormStartPosition.CenterParent;
				form.MinimizeBox = form.MaximizeBox = form.ShowInTaskbar = false;
				form.AutoSize = true;
				form.AutoSizeMode = AutoSizeMode.GrowAndShrink;
				form.Padding = new Padding(12);
				FlowLayoutPanel layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoSize = true, Dock = DockStyle.Fill };
				// A maximum width of 480 with a height of 0 wraps long messages while leaving the
				// height free.
				layout.Controls.Add(new Label { Text = message, AutoSize = true, MaximumSize = new Size(480, 0), Margin = new Padding(0, 0, 0, 12) });
				FlowLayoutPanel row = new FlowLayoutPanel { WrapContents = false, AutoSize = true };
				// Starting at the cancel index means that closing the form from its title bar
				// returns cancelButton.
				int result = cancelButton;
				for (int i = 0; i < buttons.Length; i++)
				{
					// A copy per iteration, because every lambda shares the for variable i and
					// would otherwise return buttons.Length.
					int index = i;
					Button button = new Button { Text = buttons[i], AutoSize = true };
					button.Click += (s, e) => { result = index; form.Close(); };
					row.Controls.Add(button);
					// Enter clicks the default button; an index outside the array leaves no accept
					// button.
					if (i == defaultButton)
						form.AcceptButton = button;
				}
				layout.Controls.Add(row);
				form.Controls.Add(layout);
				form.ShowDialog(owner);
				// The result is read before the using block disposes the form.
				return result;
			}
		}
	}
}
