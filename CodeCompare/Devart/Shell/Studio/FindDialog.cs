/*
 * A modal Find dialog. It is filled from a search text and flag set, and when it closes the caller
 * reads the text back through What and the flags rebuilt from the three check boxes through
 * Options.
 */
using System.Windows.Forms;

namespace Devart.Shell.Studio
{
	/// <summary>The Find dialog: the text to find and the search options a target takes.</summary>
	public sealed class FindDialog : Form
	{
		/// <summary>
		/// These controls are fields so that What and Options can read them after ShowDialog
		/// returns.
		/// </summary>
		private readonly TextBox whatBox = new TextBox { Width = 300 };
		private readonly CheckBox matchCaseBox = new CheckBox { Text = "Match &case", AutoSize = true };
		private readonly CheckBox wholeWordBox = new CheckBox { Text = "Match &whole word", AutoSize = true };
		private readonly CheckBox backwardsBox = new CheckBox { Text = "Search &up", AutoSize = true };

		public FindDialog(string what, TextSearchOptions options)
		{
			this.Text = "Find";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.StartPosition = FormStartPosition.CenterParent;
			this.MinimizeBox = this.MaximizeBox = this.ShowInTaskbar = false;
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.Padding = new Padding(12);
			this.whatBox.Text = what ?? string.Empty;
			// Each box is checked when its bit is set in the given flags; for example,
			// MatchCase|Backwards checks the first and third boxes.
			this.matchCaseBox.Checked = (options & TextSearchOptions.MatchCase) != 0;
			this.wholeWordBox.Checked = (options & TextSearchOptions.WholeWord) != 0;
			this.backwardsBox.Checked = (options & TextSearchOptions.Backwards) != 0;
			// A DialogResult on the button closes the dialog with that result without any click
			// handler.
			Button findButton = new Button { Text = "&Find Next", DialogResult = DialogResult.OK };
			Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			FlowLayoutPanel layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Dock = DockStyle.Fill };
			// The ampersand makes Alt+N a mnemonic; a label passes focus to the next control, the
			// text box.
			layout.Controls.Add(new Label { Text = "Fi&nd what:", AutoSize = true });
			layout.Controls.Add(this.whatBox);
			layout.Controls.Add(this.matchCaseBox);
			layout.Controls.Add(this.wholeWordBox);
			layout.Controls.Add(this.backwardsBox);
			FlowLayoutPanel buttons = new FlowLayoutPanel { AutoSize = true, Margin = new Padding(0, 8, 0, 0) };
			buttons.Controls.Add(findButton);
			buttons.Controls.Add(cancelButton);
			layout.Controls.Add(buttons);
			this.Controls.Add(layout);
			// Enter runs Find Next and Esc cancels.
			this.AcceptButton = findButton;
			this.CancelButton = cancelButton;
		}

		public string What
		{
			get { return this.whatBox.Text; }
		}

		public TextSearchOptions Options
		{
			get
			{
				// Rebuilt on every read from the three boxes only. Any other bit in the flags
				// passed to the constructor is not carried through, and with nothing checked the
				// result is None.
				TextSearchOptions options = TextSearchOptions.None;
				if (this.matchCaseBox.Checked)
					options |= TextSearchOptions.MatchCase;
				if (this.wholeWordBox.Checked)
					options |= TextSearchOptions.WholeWord;
				if (this.backwardsBox.Checked)
					options |= TextSearchOptions.Backwards;
				return options;
			}
		}
	}
}
