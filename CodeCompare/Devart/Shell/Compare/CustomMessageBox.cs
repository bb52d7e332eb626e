/*
 * Builds and shows a modal WinForms dialog in place of MessageBox. Every public overload funnels
 * into ShowCore, which stacks the text, an optional check box and a row of buttons, then returns
 * the DialogResult of the button pressed. AddButton decides for each flag whether its button
 * appears and whether Enter or Esc triggers it. Only the check box overload reads a value back,
 * through its ref flag.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// A message box whose buttons can carry their own captions, with an optional help link and check box.
	/// </summary>
	public static class CustomMessageBox
	{
		public static DialogResult Show(string text, string caption, CustomMessageBoxButtons buttons, MessageBoxIcon icon)
		{
			// ShowCore needs a ref flag, and with no check box it is never written. The full
			// button set doubles as acceptButtons, so Enter presses the first shown button in the
			// order Yes, No, OK, Ask, Cancel.
			bool unused = false;
			return ShowCore(text, caption, buttons, icon, null, null, null, null, buttons, null, null, ref unused);
		}

		/// <summary>
		/// noText, askText and yesText caption the No, Ask/Donotaskagain and Yes buttons (null keeps the
		/// default); a helpUrl starting with http adds a help button; the first of acceptButtons is the default.
		/// </summary>
		public static DialogResult Show(string text, string caption, CustomMessageBoxButtons buttons,
			string noText, string askText, string yesText, string helpUrl,
			CustomMessageBoxButtons acceptButtons, MessageBoxIcon icon)
		{
			bool unused = false;
			return ShowCore(text, caption, buttons, icon, noText, askText, yesText, helpUrl, acceptButtons, null, null, ref unused);
		}

		/// <summary>
		/// With a check box captioned checkBoxText whose state goes in and out through isChecked; okText
		/// captions the OK button (cancelText has no use here).
		/// </summary>
		public static DialogResult Show(string text, string caption, CustomMessageBoxButtons buttons, MessageBoxIcon icon,
			CustomMessageBoxButtons? defaultButton, string helpUrl, string checkBoxText, string okText, string cancelText,
			CustomMessageBoxButtons acceptButtons, ref bool isChecked)
		{
			// An explicit defaultButton replaces acceptButtons as the set Enter may press.
			return ShowCore(text, caption, buttons, icon, null, null, null, helpUrl,
				defaultButton ?? acceptButtons, checkBoxText, okText, ref isChecked);
		}

		private static DialogResult ShowCore(string text, string caption, CustomMessageBoxButtons buttons, MessageBoxIcon icon,
			string noText, string askText, string yesText, string helpUrl, CustomMessageBoxButtons acceptButtons,
			string checkBoxText, string okText, ref bool isChecked)
		{
			using (var form = new Form())
			{
				form.Text = caption;
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.StartPosition = FormStartPosition.CenterScreen;
				form.MinimizeBox = form.MaximizeBox = form.ShowInTaskbar = false;
				form.AutoSize = true;
				form.AutoSizeMode = AutoSizeMode.GrowAndShrink;
				var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10) };
				// Width 600 with height 0 caps only the line length, so long text wraps and the
				// label grows downward.
				layout.Controls.Add(new Label { Text = text, AutoSize = true, MaximumSize = new Size(600, 0) });
				CheckBox checkBox = null;
				if (checkBoxText != null)
				{
					checkBox = new CheckBox { Text = checkBoxText, Checked = isChecked, AutoSize = true };
					layout.Controls.Add(checkBox);
				}
				var row = new FlowLayoutPanel { AutoSize = true };
				// Buttons are added in this fixed order whatever the flags, and the first one that
				// is also in acceptButtons becomes the accept button, so with YesNoCancelAsk and
				// acceptButtons No|Cancel, Enter presses No.
				AddButton(form, row, buttons, acceptButtons, CustomMessageBoxButtons.Yes, yesText ?? "Yes", DialogResult.Yes);
				AddButton(form, row, buttons, acceptButtons, CustomMessageBoxButtons.No, noText ?? "No", DialogResult.No);
				AddButton(form, row, buttons, acceptButtons, CustomMessageBoxButtons.OK, okText ?? "OK", DialogResult.OK);
				// Ask and Donotaskagain share one button that returns OK, the same result as the
				// OK button.
				AddButton(form, row, buttons, acceptButtons, CustomMessageBoxButtons.Ask | CustomMessageBoxButtons.Donotaskagain,
					askText ?? "Don't ask again", DialogResult.OK);
				AddButton(form, row, buttons, acceptButtons, CustomMessageBoxButtons.Cancel, "Cancel", DialogResult.Cancel);
				// The help button only opens the link; it has no DialogResult, so it leaves the
				// dialog open.
				if (helpUrl != null && helpUrl.StartsWith("http", StringComparison.OrdinalIgnoreCase))
				{
					var help = new Button { Text = "?", AutoSize = true };
					help.Click += (sender, e) => Process.Start(helpUrl);
					row.Controls.Add(help);
				}
				layout.Controls.Add(row);
				form.Controls.Add(layout);
				if (icon == MessageBoxIcon.Error || icon == MessageBoxIcon.Warning)
					System.Media.SystemSounds.Exclamation.Play();
				DialogResult result = form.ShowDialog();
				// isChecked is written back only when a check box was shown, whichever button
				// closed the dialog.
				if (checkBox != null)
					isChecked = checkBox.Checked;
				return result;
			}
		}

		private static void AddButton(Form form, FlowLayoutPanel row, CustomMessageBoxButtons buttons,
			CustomMessageBoxButtons acceptButtons, CustomMessageBoxButtons kind, string text, DialogResult result)
		{
			if ((buttons & kind) == 0)
				return;
			var button = new Button { Text = text, DialogResult = result, AutoSize = true };
			row.Controls.Add(button);
			if (form.AcceptButton == null && (acceptButtons & kind) != 0)
				form.AcceptButton = button;
			// The Cancel button also becomes the form's CancelButton, so Esc presses it.
			if (result == DialogResult.Cancel)
				form.CancelButton = button;
		}
	}
}
