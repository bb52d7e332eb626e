/*
 * Builds a fixed dialog that lists the changed files first, then the other compared files once
 * each, and reports the picked file and the check box state. The list rows and the files field
 * share one order, so a row index picks its file.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Devart.Shell.Compare;

namespace Devart.FileCompare
{
	/// <summary>
	/// Asks, when a merge closes, which of the changed files is the result; the changed ones are
	/// offered first. The check box turns the question off when only one file changed.
	/// </summary>
	public class ResultChoiceForm : Form
	{
		private readonly ListBox filesList = new ListBox();
		private readonly CheckBox preventCheckBox = new CheckBox();
		private readonly List<ComparedFile> files;

		public ResultChoiceForm(List<ComparedFile> comparedFiles, List<ComparedFile> changedFiles)
		{
			// Changed files keep their order at the top; a compared file already among them is not
			// added again.
			this.files = new List<ComparedFile>(changedFiles);
			foreach (ComparedFile file in comparedFiles)
				if (!this.files.Contains(file))
					this.files.Add(file);
			this.Text = "Merge result";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.StartPosition = FormStartPosition.CenterParent;
			this.MinimizeBox = this.MaximizeBox = false;
			this.ClientSize = new System.Drawing.Size(420, 220);
			this.filesList.SetBounds(10, 10, 400, 130);
			foreach (ComparedFile file in this.files)
				this.filesList.Items.Add(file.Type + ": " + (string.IsNullOrEmpty(file.Title) ? Path.GetFileName(file.File) : file.Title));
			// Preselects the first row, so OK without a click returns the first changed file; with
			// no files the index stays -1.
			if (this.filesList.Items.Count > 0)
				this.filesList.SelectedIndex = 0;
			this.preventCheckBox.SetBounds(10, 148, 400, 22);
			this.preventCheckBox.Text = "Do not ask when only one file changed";
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(250, 182, 75, 26);
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(335, 182, 75, 26);
			// Enter closes the dialog as OK and Esc as Cancel.
			this.AcceptButton = ok;
			this.CancelButton = cancel;
			this.Controls.AddRange(new Control[] { this.filesList, this.preventCheckBox, ok, cancel });
		}

		public bool PreventShowResultChoiceDilog
		{
			get { return this.preventCheckBox.Checked; }
			set { this.preventCheckBox.Checked = value; }
		}

		/// <summary>The file picked as the result, or null.</summary>
		public ComparedFile ChoosedComparedFile
		{
			// Relies on rows and files sharing one order; null only when no row is selected.
			get { return this.filesList.SelectedIndex >= 0 ? this.files[this.filesList.SelectedIndex] : null; }
		}
	}
}
