/*
 * Binds a label to a pane's WarningCollection: the setter moves the Changed subscription to the
 * new collection, and each change rebuilds the text on the control's thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.CodeCompare
{
	/// <summary>
	/// Shows the warnings of a pane as one line of text; hidden while there are none.
	/// </summary>
	public class WarningControl : Label
	{
		private WarningCollection warnings;

		public WarningControl()
		{
			this.AutoSize = true;
			this.ForeColor = Color.DarkRed;
			this.Padding = new Padding(4, 2, 4, 0);
		}

		public WarningCollection WarningCollection
		{
			get { return this.warnings; }
			set
			{
				if (this.warnings != null)
					this.warnings.Changed -= Warnings_Changed;
				this.warnings = value;
				if (this.warnings != null)
					this.warnings.Changed += Warnings_Changed;
				UpdateView();
			}
		}

		private void Warnings_Changed(object sender, EventArgs e)
		{
			// Changed may be raised on another thread; in that case the text is rebuilt later on
			// the UI thread.
			if (this.InvokeRequired)
				BeginInvoke(new MethodInvoker(UpdateView));
			else
				UpdateView();
		}

		private void UpdateView()
		{
			// A null collection counts as empty, so the label is blank and hidden; warnings "A"
			// and "B" show as "A; B".
			string[] texts = new string[this.warnings != null ? this.warnings.Count : 0];
			for (int i = 0; i < texts.Length; i++)
				texts[i] = this.warnings[i].Text;
			this.Text = string.Join("; ", texts);
			this.Visible = texts.Length > 0;
		}

		protected override void Dispose(bool disposing)
		{
			// Unsubscribing keeps the collection from holding a reference to this control after
			// disposal.
			if (disposing && this.warnings != null)
				this.warnings.Changed -= Warnings_Changed;
			base.Dispose(disposing);
		}
	}
}
