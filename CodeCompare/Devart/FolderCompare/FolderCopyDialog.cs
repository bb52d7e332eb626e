/*
 * Modal dialog that asks for a target folder and for which part of the source tree structure to
 * recreate under it. Callers seed TargetFolder and CopyMode, show the form, then read both back.
 * OK and Cancel close it through their DialogResult values. The browse button passes the typed
 * path through OnBrowse, which starts the folder picker at the nearest existing ancestor, and both
 * help events open the same online page.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using Devart.Shell.Utils;

namespace Devart.FolderCompare
{
	public class FolderCopyDialog : Form
	{
		private IContainer components;
		private Label label1;
		private RadioButton m_targetRelative;
		private RadioButton m_targetBase;
		private RadioButton m_targetFull;
		private Button m_ok;
		private Button m_cancel;
		private TextBox m_directoryBox;
		private Button m_browseButton;

		public FolderCopyDialog()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Selected target folder.
		/// </summary>
		public string TargetFolder
		{
			get { return m_directoryBox.Text; }
			set { m_directoryBox.Text = value; }
		}
		/// <summary>
		/// Selected method of building target structure.
		/// </summary>
		public StructureCopyMode CopyMode
		{
			// Base and Relative map to their own radio buttons; the third button, and any state
			// with none checked, reads as None, which the setter's default branch maps back to
			// that third button.
			get
			{
				if (m_targetBase.Checked)
					return StructureCopyMode.Base;
				else if (m_targetRelative.Checked)
					return StructureCopyMode.Relative;
				else
					return StructureCopyMode.None;
			}
			set
			{
				switch (value)
				{
					case StructureCopyMode.Relative:
						m_targetRelative.Checked = true;
						break;
					case StructureCopyMode.Base:
						m_targetBase.Checked = true;
						break;
					default:
						m_targetFull.Checked = true;
						break;
				}
			}
		}

		private void FolderCopyDialog_HelpButtonClicked(object sender, CancelEventArgs e)
		{
			OnlineDocumentationHelper.ShowHelp(OnlineDocumentationHelper.SynchronizingFoldersHelpUrl);
		}

		private void FolderCopyDialog_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			OnlineDocumentationHelper.ShowHelp(OnlineDocumentationHelper.SynchronizingFoldersHelpUrl);
		}

		/// <summary>
		/// Strips trailing segments until an existing directory is found, e.g. C:\a\b\missing
		/// becomes C:\a\b; if no parent can be obtained, the bare catch ends the walk with an empty
		/// path and the picker opens at its default. Returns true and rewrites path only when the
		/// picker closes with OK.
		/// </summary>
		private bool OnBrowse(ref string path)
		{
			string realPath = path;
			while (!Directory.Exists(realPath))
			{
				try
				{
					realPath = Directory.GetParent(realPath).FullName;
				}
				catch
				{
					realPath = string.Empty;
					break;
				}
			}
			using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
			{
				folderBrowserDialog.Description = Res.GetString("FolderBrowserDialog.CopyFolders.Description");
				if (!string.IsNullOrEmpty(realPath))
					folderBrowserDialog.SelectedPath = realPath;
				if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
				{
					path = folderBrowserDialog.SelectedPath;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components!=null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new Label();
			this.m_targetRelative = new RadioButton();
			this.m_targetBase = new RadioButton();
			this.m_targetFull = new RadioButton();
			this.m_ok = new Button();
			this.m_cancel = new Button();
			this.m_directoryBox = new TextBox();
			this.m_browseButton = new Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.FlatStyle = FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(12, 18);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(158, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Source file tree structure:";
			// 
			// m_targetRelative
			// 
			this.m_targetRelative.AutoSize = true;
			this.m_targetRelative.Checked = true;
			this.m_targetRelative.FlatStyle = FlatStyle.System;
			this.m_targetRelative.Location = new System.Drawing.Point(12, 60);
			this.m_targetRelative.Name = "m_targetRelative";
			this.m_targetRelative.Size = new System.Drawing.Size(166, 18);
			this.m_targetRelative.TabIndex = 3;
			this.m_targetRelative.TabStop = true;
			this.m_targetRelative.Text = "From the selected source item";
			this.m_targetRelative.UseVisualStyleBackColor = true;
			// 
			// m_targetBase
			// 
			this.m_targetBase.AutoSize = true;
			this.m_targetBase.FlatStyle = FlatStyle.System;
			this.m_targetBase.Location = new System.Drawing.Point(12, 82);
			this.m_targetBase.Name = "m_targetBase";
			this.m_targetBase.Size = new System.Drawing.Size(155, 18);
			this.m_targetBase.TabIndex = 4;
			this.m_targetBase.Text = "From the base source folder";
			this.m_targetBase.UseVisualStyleBackColor = true;
			// 
			// m_targetFull
			// 
			this.m_targetFull.AutoSize = true;
			this.m_targetFull.FlatStyle = FlatStyle.System;
			this.m_targetFull.Location = new System.Drawing.Point(12, 106);
			this.m_targetFull.Name = "m_targetFull";
			this.m_targetFull.Size = new System.Drawing.Size(163, 18);
			this.m_targetFull.TabIndex = 5;
			this.m_targetFull.Text = "From the source tree root";
			this.m_targetFull.UseVisualStyleBackColor = true;
			// 
			// m_ok
			// 
			this.m_ok.AccessibleRole = AccessibleRole.None;
			this.m_ok.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.m_ok.DialogResult = DialogResult.OK;
			this.m_ok.FlatStyle = FlatStyle.System;
			this.m_ok.Location = new System.Drawing.Point(210, 118);
			this.m_ok.Name = "m_ok";
			this.m_ok.Size = new System.Drawing.Size(75, 23);
			this.m_ok.TabIndex = 6;
			this.m_ok.Text = "OK";
			this.m_ok.UseVisualStyleBackColor = true;
			// 
			// m_cancel
			// 
			this.m_cancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.m_cancel.DialogResult = DialogResult.Cancel;
			this.m_cancel.FlatStyle = FlatStyle.System;
			this.m_cancel.Location = new System.Drawing.Point(291, 118);
			this.m_cancel.Name = "m_cancel";
			this.m_cancel.Size = new System.Drawing.Size(75, 23);
			this.m_cancel.TabIndex = 7;
			this.m_cancel.Text = "Cancel";
			this.m_cancel.UseVisualStyleBackColor = true;
			// 
			// m_directoryBox
			// 
			this.m_directoryBox.AutoCompleteMode = AutoCompleteMode.Append;
			this.m_directoryBox.AutoCompleteSource = AutoCompleteSource.FileSystem;
			this.m_directoryBox.Location = new System.Drawing.Point(12, 34);
			this.m_directoryBox.Name = "m_directoryBox";
			this.m_directoryBox.Size = new System.Drawing.Size(325, 20);
			this.m_directoryBox.TabIndex = 1;
			this.m_directoryBox.TextChanged += new System.EventHandler(delegate(object sender, EventArgs e) { this.m_ok.Enabled = !string.IsNullOrEmpty(this.m_directoryBox.Text); });
			// 
			// m_browseButton
			// 
			this.m_browseButton.FlatStyle = FlatStyle.System;
			this.m_browseButton.Location = new System.Drawing.Point(343, 33);
			this.m_browseButton.Name = "m_browseButton";
			this.m_browseButton.Size = new System.Drawing.Size(23, 22);
			this.m_browseButton.TabIndex = 2;
			this.m_browseButton.Text = "...";
			this.m_browseButton.UseVisualStyleBackColor = true;
			this.m_browseButton.Click += new System.EventHandler(delegate (object sender, EventArgs e)
				{
					string dir = this.TargetFolder;
					if (this.OnBrowse(ref dir))
						this.TargetFolder = dir;
				});
			// 
			// FolderCopyDialog
			// 
			this.AcceptButton = this.m_ok;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.CancelButton = this.m_cancel;
			this.ClientSize = new System.Drawing.Size(378, 153);
			this.Controls.Add(this.m_browseButton);
			this.Controls.Add(this.m_directoryBox);
			this.Controls.Add(this.m_cancel);
			this.Controls.Add(this.m_ok);
			this.Controls.Add(this.m_targetRelative);
			this.Controls.Add(this.m_targetFull);
			this.Controls.Add(this.m_targetBase);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FolderCopyDialog";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Copy Folders";
			this.HelpButtonClicked += new CancelEventHandler(this.FolderCopyDialog_HelpButtonClicked);
			this.HelpRequested += new HelpEventHandler (this.FolderCopyDialog_HelpRequested);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
