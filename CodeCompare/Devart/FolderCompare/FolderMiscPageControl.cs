/*
 * Options page that edits the folder comparison's miscellaneous settings on a private clone.
 * SetOptions copies the caller's options and fills the controls through UpdateVisuals. Each
 * control's change handler then writes straight into the clone, and GetOptions copies the misc
 * options back into the caller's object through AssignMiscOptions. The m_updatingVisuals flag
 * marks programmatic updates so the level and column handlers ignore the events those updates
 * raise. SetOptions has to be called before the controls are used, as the handlers write into the
 * clone.
 */
using System;
using System.Windows.Forms;

namespace Devart.FolderCompare
{
	public class FolderMiscPageControl : System.Windows.Forms.UserControl
	{
		private FolderCompareOptions m_folderCompareOptions;
		private bool m_updatingVisuals;

		#region Controls
		private System.ComponentModel.Container components = null;

		private System.Windows.Forms.CheckBox m_markChangedFileSystemEntriesCheckBox;
		private System.Windows.Forms.CheckBox m_expandModifiedFileSystemEntriesCheckBox;
		private System.Windows.Forms.NumericUpDown m_expandLevelUpDown;
		private System.Windows.Forms.Label m_expandModifiedToLevelLabel;
		private System.Windows.Forms.CheckedListBox m_columnsListBox;
		private System.Windows.Forms.Label m_columnsListLabel;
        private System.Windows.Forms.CheckBox m_filterHideEmptyFoldersCheckBox;
        private System.Windows.Forms.CheckBox m_filterHideIdenticalFilesCheckBox;
		#endregion

		public FolderMiscPageControl()
		{
			InitializeComponent();
		}

		public void SetOptions(FolderCompareOptions folderCompareOptions)
		{
			// Cloning means edits reach the caller's object only through GetOptions, never
			// directly from the handlers.
			m_folderCompareOptions = (FolderCompareOptions)folderCompareOptions.Clone();
			UpdateVisuals();
		}

		public void GetOptions(FolderCompareOptions folderCompareOptions)
		{
			folderCompareOptions.AssignMiscOptions(m_folderCompareOptions);
		}

		public void UpdateVisuals()
		{
			m_updatingVisuals = true;

			m_markChangedFileSystemEntriesCheckBox.Checked = m_folderCompareOptions.HighlightModifiedWhenCollapsed;
			m_expandModifiedFileSystemEntriesCheckBox.Checked = m_folderCompareOptions.ExpandModifiedAutomatically;
            m_filterHideIdenticalFilesCheckBox.Checked = m_folderCompareOptions.IsHideIdenticalFiles;
            m_filterHideEmptyFoldersCheckBox.Checked = m_folderCompareOptions.IsHideEmptyFolders;

			m_expandLevelUpDown.Enabled = m_folderCompareOptions.ExpandModifiedAutomatically;
			m_expandLevelUpDown.Maximum = 15;
			m_expandLevelUpDown.Minimum = 0;
			// Out-of-range stored levels are reset to 0 before assignment, since setting a
			// NumericUpDown Value outside Minimum..Maximum throws; e.g. a stored 20 becomes 0, and
			// the clone keeps that 0.
			if (m_folderCompareOptions.ExpandModifiedToLevel < m_expandLevelUpDown.Minimum ||
				m_folderCompareOptions.ExpandModifiedToLevel > m_expandLevelUpDown.Maximum)
			{
				m_folderCompareOptions.ExpandModifiedToLevel = 0;
			}
			m_expandLevelUpDown.Value = m_folderCompareOptions.ExpandModifiedToLevel;

			// The File Name row is held Indeterminate to show it as always present; the ItemCheck
			// handler keeps it in that state when the user clicks it.
			m_columnsListBox.SetItemCheckState(0, CheckState.Indeterminate);
			m_columnsListBox.SetItemCheckState(1, m_folderCompareOptions.IsShowSizeColumn ? CheckState.Checked : CheckState.Unchecked);
			m_columnsListBox.SetItemCheckState(2, m_folderCompareOptions.IsShowModifiedDateColumn ? CheckState.Checked : CheckState.Unchecked);

			m_updatingVisuals = false;
		}

		#region Event Handlers
		private void m_markChangedFileSystemEntriesCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			m_folderCompareOptions.HighlightModifiedWhenCollapsed = m_markChangedFileSystemEntriesCheckBox.Checked;
		}

		private void m_expandLevelUpDown_ValueChanged(object sender, System.EventArgs e)
		{
			if (!m_updatingVisuals)
				m_folderCompareOptions.ExpandModifiedToLevel = (int)m_expandLevelUpDown.Value;
		}

		private void m_columnsListBox_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			if (m_updatingVisuals)
				return;

			// ItemCheck fires before the state changes, so NewValue is the state about to be
			// applied; overriding it for row 0 stops the File Name column from being toggled.
			if (e.Index == 0)
			{
				e.NewValue = CheckState.Indeterminate;
			}
			else if (e.Index == 1)
			{
				m_folderCompareOptions.IsShowSizeColumn = e.NewValue == CheckState.Checked;
			}
			else if (e.Index == 2)
			{
				m_folderCompareOptions.IsShowModifiedDateColumn = e.NewValue == CheckState.Checked;
			}
		}
		#endregion


		#region Windows Form Designer generated code

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.m_markChangedFileSystemEntriesCheckBox = new System.Windows.Forms.CheckBox();
            this.m_expandModifiedFileSystemEntriesCheckBox = new System.Windows.Forms.CheckBox();
            this.m_expandLevelUpDown = new System.Windows.Forms.NumericUpDown();
            this.m_expandModifiedToLevelLabel = new System.Windows.Forms.Label();
            this.m_columnsListBox = new System.Windows.Forms.CheckedListBox();
            this.m_columnsListLabel = new System.Windows.Forms.Label();
            this.m_filterHideEmptyFoldersCheckBox = new System.Windows.Forms.CheckBox();
            this.m_filterHideIdenticalFilesCheckBox = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.m_expandLevelUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // m_markChangedFileSystemEntriesCheckBox
            // 
            this.m_markChangedFileSystemEntriesCheckBox.AutoSize = true;
            this.m_markChangedFileSystemEntriesCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_markChangedFileSystemEntriesCheckBox.Location = new System.Drawing.Point(3, 3);
            this.m_markChangedFileSystemEntriesCheckBox.Name = "m_markChangedFileSystemEntriesCheckBox";
            this.m_markChangedFileSystemEntriesCheckBox.Size = new System.Drawing.Size(215, 18);
            this.m_markChangedFileSystemEntriesCheckBox.TabIndex = 0;
            this.m_markChangedFileSystemEntriesCheckBox.Text = "Highlight modified items while collapse";
            this.m_markChangedFileSystemEntriesCheckBox.UseVisualStyleBackColor = true;
            this.m_markChangedFileSystemEntriesCheckBox.CheckedChanged += new System.EventHandler(this.m_markChangedFileSystemEntriesCheckBox_CheckedChanged);
            // 
            // m_expandModifiedFileSystemEntriesCheckBox
            // 
            this.m_expandModifiedFileSystemEntriesCheckBox.AutoSize = true;
            this.m_expandModifiedFileSystemEntriesCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_expandModifiedFileSystemEntriesCheckBox.Location = new System.Drawing.Point(3, 27);
            this.m_expandModifiedFileSystemEntriesCheckBox.Name = "m_expandModifiedFileSystemEntriesCheckBox";
            this.m_expandModifiedFileSystemEntriesCheckBox.Size = new System.Drawing.Size(179, 18);
            this.m_expandModifiedFileSystemEntriesCheckBox.TabIndex = 1;
            this.m_expandModifiedFileSystemEntriesCheckBox.Text = "Expand modified items to level";
            this.m_expandModifiedFileSystemEntriesCheckBox.UseVisualStyleBackColor = true;
            this.m_expandModifiedFileSystemEntriesCheckBox.CheckedChanged += new System.EventHandler(delegate(object sender, System.EventArgs e)
				{
					this.m_folderCompareOptions.ExpandModifiedAutomatically = this.m_expandModifiedFileSystemEntriesCheckBox.Checked;
					this.m_expandLevelUpDown.Enabled = this.m_expandModifiedFileSystemEntriesCheckBox.Checked;
				});
            // 
            // m_expandLevelUpDown
            // 
            this.m_expandLevelUpDown.Location = new System.Drawing.Point(19, 51);
            this.m_expandLevelUpDown.Name = "m_expandLevelUpDown";
            this.m_expandLevelUpDown.Size = new System.Drawing.Size(71, 21);
            this.m_expandLevelUpDown.TabIndex = 2;
            this.m_expandLevelUpDown.ValueChanged += new System.EventHandler(this.m_expandLevelUpDown_ValueChanged);
            // 
            // m_expandModifiedToLevelLabel
            // 
            this.m_expandModifiedToLevelLabel.AutoSize = true;
            this.m_expandModifiedToLevelLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_expandModifiedToLevelLabel.Location = new System.Drawing.Point(96, 55);
            this.m_expandModifiedToLevelLabel.Name = "m_expandModifiedToLevelLabel";
            this.m_expandModifiedToLevelLabel.Size = new System.Drawing.Size(65, 13);
            this.m_expandModifiedToLevelLabel.TabIndex = 3;
            this.m_expandModifiedToLevelLabel.Text = "file level(-s)";
            // 
            // m_columnsListBox
            // 
            this.m_columnsListBox.CheckOnClick = true;
            this.m_columnsListBox.FormattingEnabled = true;
            this.m_columnsListBox.Items.AddRange(new object[] {
            "File Name",
            "Size, bytes",
            "Modified Date"});
            this.m_columnsListBox.Location = new System.Drawing.Point(6, 145);
            this.m_columnsListBox.Name = "m_columnsListBox";
            this.m_columnsListBox.Size = new System.Drawing.Size(119, 52);
            this.m_columnsListBox.TabIndex = 7;
            this.m_columnsListBox.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.m_columnsListBox_ItemCheck);
            // 
            // m_columnsListLabel
            // 
            this.m_columnsListLabel.AutoSize = true;
            this.m_columnsListLabel.Location = new System.Drawing.Point(3, 127);
            this.m_columnsListLabel.Name = "m_columnsListLabel";
            this.m_columnsListLabel.Size = new System.Drawing.Size(78, 13);
            this.m_columnsListLabel.TabIndex = 6;
            this.m_columnsListLabel.Text = "&Visible columns:";
            // 
            // m_filterHideEmptyFoldersCheckBox
            // 
            this.m_filterHideEmptyFoldersCheckBox.AutoSize = true;
            this.m_filterHideEmptyFoldersCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_filterHideEmptyFoldersCheckBox.Location = new System.Drawing.Point(3, 102);
            this.m_filterHideEmptyFoldersCheckBox.Name = "m_filterHideEmptyFoldersCheckBox";
            this.m_filterHideEmptyFoldersCheckBox.Size = new System.Drawing.Size(222, 18);
            this.m_filterHideEmptyFoldersCheckBox.TabIndex = 5;
            this.m_filterHideEmptyFoldersCheckBox.Text = "Hide objects with empty synchronized folders";
            this.m_filterHideEmptyFoldersCheckBox.UseVisualStyleBackColor = true;
            this.m_filterHideEmptyFoldersCheckBox.CheckedChanged += new System.EventHandler(delegate(object sender, System.EventArgs e)
                {
                    this.m_folderCompareOptions.IsHideEmptyFolders = this.m_filterHideEmptyFoldersCheckBox.Checked;
                });
            // 
            // m_filterHideIdenticalFilesCheckBox
            // 
            this.m_filterHideIdenticalFilesCheckBox.AutoSize = true;
            this.m_filterHideIdenticalFilesCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_filterHideIdenticalFilesCheckBox.Location = new System.Drawing.Point(3, 78);
            this.m_filterHideIdenticalFilesCheckBox.Name = "m_filterHideIdenticalFilesCheckBox";
            this.m_filterHideIdenticalFilesCheckBox.Size = new System.Drawing.Size(117, 18);
            this.m_filterHideIdenticalFilesCheckBox.TabIndex = 4;
            this.m_filterHideIdenticalFilesCheckBox.Text = "Hide identical files";
            this.m_filterHideIdenticalFilesCheckBox.UseVisualStyleBackColor = true;
            this.m_filterHideIdenticalFilesCheckBox.CheckedChanged += new System.EventHandler(delegate(object sender, System.EventArgs e)
                {
                    this.m_folderCompareOptions.IsHideIdenticalFiles = this.m_filterHideIdenticalFilesCheckBox.Checked;
                });
            // 
            // FolderMiscPageControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.m_markChangedFileSystemEntriesCheckBox);
            this.Controls.Add(this.m_expandModifiedFileSystemEntriesCheckBox);
            this.Controls.Add(this.m_expandLevelUpDown);
            this.Controls.Add(this.m_expandModifiedToLevelLabel);
            this.Controls.Add(this.m_filterHideIdenticalFilesCheckBox);
            this.Controls.Add(this.m_filterHideEmptyFoldersCheckBox);
            this.Controls.Add(this.m_columnsListLabel);
            this.Controls.Add(this.m_columnsListBox);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.Name = "FolderMiscPageControl";
            this.Size = new System.Drawing.Size(443, 290);
            this.Load += new System.EventHandler(delegate (System.Object _sender, System.EventArgs _e)
                {
                    this.m_expandLevelUpDown.TextChanged += new System.EventHandler(this.m_expandLevelUpDown_ValueChanged);
                });
            ((System.ComponentModel.ISupportInitialize)(this.m_expandLevelUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
