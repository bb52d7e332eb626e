/*
 * Edits the folder-comparison filter settings: skipping system and hidden files, a file-size
 * limit, and include and exclude name filters. SetOptions clones the caller's options and calls
 * UpdateVisuals to fill the controls. Each control's change handler then writes straight into that
 * clone, and GetOptions copies the filter part back. The size limit is stored in bytes but shown
 * as a number with a unit, so the value and unit handlers convert with powers of 1024. Those two
 * handlers are muted by m_updatingVisuals while UpdateVisuals fills the controls.
 */
using System;
using System.Windows.Forms;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Filter option page that edits a private clone of the options; changes reach the caller only
	/// through GetOptions.
	/// </summary>
	public class FolderFilterPageControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Working clone set by SetOptions and null until then, while every change handler below
		/// reads or writes it.
		/// </summary>
		private FolderCompareOptions m_folderCompareOptions;
		/// <summary>
		/// True only while UpdateVisuals runs, and tested only by the size value and unit handlers.
		/// </summary>
		private bool m_updatingVisuals;

		#region Controls
		private System.ComponentModel.Container components = null;

		private System.Windows.Forms.CheckBox m_skipSystemCheckBox;
		private System.Windows.Forms.TextBox m_includeFileFilterBox;
		private System.Windows.Forms.TextBox m_excludeFileFilterBox;
		private System.Windows.Forms.TextBox m_excludeFolderFilterBox;
		private System.Windows.Forms.CheckBox m_skipFilesMoreThanCheckBox;
		private System.Windows.Forms.NumericUpDown m_skipFilesMoreThanUpDown;
		private System.Windows.Forms.ComboBox m_skippingFileSizeUnits;
		private System.Windows.Forms.CheckBox m_useIncludeFileFilterCheckBox;
		private System.Windows.Forms.CheckBox m_useExcludeFileFilterCheckBox;
		private System.Windows.Forms.CheckBox m_useExcludeFolderFilterCheckBox;
		#endregion

		public FolderFilterPageControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clones so that edits made on this page leave the caller's object untouched until
		/// GetOptions is called.
		/// </summary>
		public void SetOptions(FolderCompareOptions folderCompareOptions)
		{
			m_folderCompareOptions = (FolderCompareOptions)folderCompareOptions.Clone();
			UpdateVisuals();
		}

		/// <summary>
		/// Copies back only the filter settings from the working clone.
		/// </summary>
		public void GetOptions(FolderCompareOptions folderCompareOptions)
		{
			folderCompareOptions.AssignFilterOptions(m_folderCompareOptions);
		}

		public void UpdateVisuals()
		{
			// Suppresses the size handlers while controls are filled, so an intermediate unit or
			// value does not overwrite the stored byte count.
			m_updatingVisuals = true;

			// One checkbox drives both flags, so it shows checked if either kind is skipped.
			m_skipSystemCheckBox.Checked = !m_folderCompareOptions.CompareSystemFiles || !m_folderCompareOptions.CompareHiddenFiles;

			m_skipFilesMoreThanCheckBox.Checked = m_folderCompareOptions.IsSkipFilesMoreThenBytes;
			m_skippingFileSizeUnits.Enabled = m_folderCompareOptions.IsSkipFilesMoreThenBytes;
			// The unit must be picked before Value is set, because Value is the byte count divided
			// by 1024 raised to that unit index.
			m_skippingFileSizeUnits.SelectedIndex = GetSkippingFilesSizeUnitIndex();
			// NumericUpDown's default Maximum of 100 would reject most counts. Raising it lets
			// even a count shown in plain bytes fit.
			m_skipFilesMoreThanUpDown.Maximum = long.MaxValue;
			m_skipFilesMoreThanUpDown.Enabled = m_folderCompareOptions.IsSkipFilesMoreThenBytes;
			// Example: 3145728 bytes gives unit index 2, so the box shows 3.
			m_skipFilesMoreThanUpDown.Value = (decimal)(m_folderCompareOptions.SkippingFilesMoreThenBytes / System.Math.Pow(1024, m_skippingFileSizeUnits.SelectedIndex));

			// Each filter box is enabled only when its checkbox is on, matching what the checkbox
			// handlers do on later clicks.
			m_useIncludeFileFilterCheckBox.Checked = m_folderCompareOptions.UseIncludeFileFilter;
			m_includeFileFilterBox.Enabled = m_folderCompareOptions.UseIncludeFileFilter;
			m_includeFileFilterBox.Text = m_folderCompareOptions.IncludeFileFilter;

			m_useExcludeFileFilterCheckBox.Checked = m_folderCompareOptions.UseExcludeFileFilter;
			m_excludeFileFilterBox.Enabled = m_folderCompareOptions.UseExcludeFileFilter;
			m_excludeFileFilterBox.Text = m_folderCompareOptions.ExcludeFileFilter;

			m_useExcludeFolderFilterCheckBox.Checked = m_folderCompareOptions.UseExcludeFolderFilter;
			m_excludeFolderFilterBox.Enabled = m_folderCompareOptions.UseExcludeFolderFilter;
			m_excludeFolderFilterBox.Text = m_folderCompareOptions.ExcludeFolderFilter;

			// Cleared last, so later user edits to the value or unit reach the clone.
			m_updatingVisuals = false;
		}

		/// <summary>
		/// Picks the largest unit that divides the byte count exactly, e.g. 2048 gives 1 (KB) and
		/// 1500 gives 0 (Bytes).
		/// </summary>
		private int GetSkippingFilesSizeUnitIndex()
		{
			// The loop runs one step past the last unit so that an exact GB multiple can still
			// return index 3.
			for (int i = 0; i <= m_skippingFileSizeUnits.Items.Count; i++) 
			{
				// For i from 0 to 4 the powers are 1, 1024, 1048576, 1073741824 and 1099511627776.
				long metrPow = (long)System.Math.Pow(1024, i);

				// The first power that leaves a remainder ends the search and the unit below it is
				// chosen. For example, 3145728 passes 1024 and 1048576 but fails 1073741824,
				// giving 2.
				if ((m_folderCompareOptions.SkippingFilesMoreThenBytes % metrPow) != 0)
				{
					if (i == 0)
						return 0;
					else
						return i - 1;
				}
			}

			// Reached only when every power tested divides the count, including zero bytes.
			return 0;
		}

		#region Event Handlers
		/// <summary>
		/// Clearing the box only disables the size controls; the stored byte count is left as it
		/// was, so checking it again restores the earlier limit.
		/// </summary>
		private void m_filterSkipFilesMoreChecked_CheckedChanged(object sender, System.EventArgs e)
		{
			m_folderCompareOptions.IsSkipFilesMoreThenBytes = m_skipFilesMoreThanCheckBox.Checked;
			m_skipFilesMoreThanUpDown.Enabled = m_skipFilesMoreThanCheckBox.Checked;
			m_skippingFileSizeUnits.Enabled = m_skipFilesMoreThanCheckBox.Checked;
		}

		/// <summary>
		/// Copies each edit into the clone as typed, with no check of the pattern.
		/// </summary>
		private void m_excludeFolderFilterBox_TextChanged(object sender, System.EventArgs e)
		{
			m_folderCompareOptions.ExcludeFolderFilter = m_excludeFolderFilterBox.Text;
		}

		/// <summary>
		/// Updates the flag in the clone and the enabled state of its text box together, in the
		/// same way as the folder checkbox below.
		/// </summary>
		private void m_useExcludeFileFilterCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			m_folderCompareOptions.UseExcludeFileFilter = m_useExcludeFileFilterCheckBox.Checked;
			m_excludeFileFilterBox.Enabled = m_useExcludeFileFilterCheckBox.Checked;
		}

		private void m_useExcludeFolderFilterCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			m_folderCompareOptions.UseExcludeFolderFilter = m_useExcludeFolderFilterCheckBox.Checked;
			m_excludeFolderFilterBox.Enabled = m_useExcludeFolderFilterCheckBox.Checked;
		}

		/// <summary>
		/// The value handler is attached on Load rather than in InitializeComponent, so the initial
		/// fill does not write the byte count.
		/// </summary>
		private void ComparerFilterPageControl_Load(object sender, System.EventArgs e)
		{
			// Reading Value here turns the shown number and the currently selected unit into
			// bytes.
			m_skipFilesMoreThanUpDown.TextChanged += delegate(object ddd, System.EventArgs fff) 
			{
				if (!m_updatingVisuals)
				{
					// Stored bytes are the displayed value times 1024 raised to the unit index,
					// e.g. 5 with MB gives 5242880.
					m_folderCompareOptions.SkippingFilesMoreThenBytes =
						(long)((double)m_skipFilesMoreThanUpDown.Value * System.Math.Pow(1024, m_skippingFileSizeUnits.SelectedIndex));
				}
			};
		}

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Disposes the designer container only on an explicit Dispose, not when called from a
		/// finalizer.
		/// </summary>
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
			this.m_skipSystemCheckBox = new System.Windows.Forms.CheckBox();
			this.m_includeFileFilterBox = new System.Windows.Forms.TextBox();
			this.m_excludeFileFilterBox = new System.Windows.Forms.TextBox();
			this.m_excludeFolderFilterBox = new System.Windows.Forms.TextBox();
			this.m_skipFilesMoreThanCheckBox = new System.Windows.Forms.CheckBox();
			this.m_skipFilesMoreThanUpDown = new System.Windows.Forms.NumericUpDown();
			this.m_skippingFileSizeUnits = new System.Windows.Forms.ComboBox();
			this.m_useIncludeFileFilterCheckBox = new System.Windows.Forms.CheckBox();
			this.m_useExcludeFileFilterCheckBox = new System.Windows.Forms.CheckBox();
			this.m_useExcludeFolderFilterCheckBox = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.m_skipFilesMoreThanUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// m_skipSystemCheckBox
			// 
			this.m_skipSystemCheckBox.AutoSize = true;
			this.m_skipSystemCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_skipSystemCheckBox.Location = new System.Drawing.Point(3, 3);
			this.m_skipSystemCheckBox.Name = "m_skipSystemCheckBox";
			this.m_skipSystemCheckBox.Size = new System.Drawing.Size(170, 18);
			this.m_skipSystemCheckBox.TabIndex = 0;
			this.m_skipSystemCheckBox.Text = "Skip system && hidden files";
			this.m_skipSystemCheckBox.UseVisualStyleBackColor = true;
			this.m_skipSystemCheckBox.CheckedChanged += new System.EventHandler(delegate(object sender, System.EventArgs e)
				{
					this.m_folderCompareOptions.CompareSystemFiles = !this.m_skipSystemCheckBox.Checked;
					this.m_folderCompareOptions.CompareHiddenFiles = !this.m_skipSystemCheckBox.Checked;
				});
			// 
			// m_includeFileFilterBox
			// 
			this.m_includeFileFilterBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.m_includeFileFilterBox.Location = new System.Drawing.Point(3, 75);
			this.m_includeFileFilterBox.Name = "m_includeFileFilterBox";
			this.m_includeFileFilterBox.Size = new System.Drawing.Size(428, 21);
			this.m_includeFileFilterBox.TabIndex = 5;
			this.m_includeFileFilterBox.TextChanged += new System.EventHandler(delegate(object sender, System.EventArgs e) { this.m_folderCompareOptions.IncludeFileFilter = this.m_includeFileFilterBox.Text; });
			// 
			// m_excludeFileFilterBox
			// 
			this.m_excludeFileFilterBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.m_excludeFileFilterBox.Location = new System.Drawing.Point(3, 123);
			this.m_excludeFileFilterBox.Name = "m_excludeFileFilterBox";
			this.m_excludeFileFilterBox.Size = new System.Drawing.Size(428, 21);
			this.m_excludeFileFilterBox.TabIndex = 7;
			this.m_excludeFileFilterBox.TextChanged += new System.EventHandler(delegate(object sender, System.EventArgs e) { this.m_folderCompareOptions.ExcludeFileFilter = this.m_excludeFileFilterBox.Text; });
			// 
			// m_excludeFolderFilterBox
			// 
			this.m_excludeFolderFilterBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.m_excludeFolderFilterBox.Location = new System.Drawing.Point(3, 171);
			this.m_excludeFolderFilterBox.Name = "m_excludeFolderFilterBox";
			this.m_excludeFolderFilterBox.Size = new System.Drawing.Size(428, 21);
			this.m_excludeFolderFilterBox.TabIndex = 9;
			this.m_excludeFolderFilterBox.TextChanged += new System.EventHandler(this.m_excludeFolderFilterBox_TextChanged);
			// 
			// m_skipFilesMoreThanCheckBox
			// 
			this.m_skipFilesMoreThanCheckBox.AutoSize = true;
			this.m_skipFilesMoreThanCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_skipFilesMoreThanCheckBox.Location = new System.Drawing.Point(3, 27);
			this.m_skipFilesMoreThanCheckBox.Name = "m_skipFilesMoreThanCheckBox";
			this.m_skipFilesMoreThanCheckBox.Size = new System.Drawing.Size(153, 18);
			this.m_skipFilesMoreThanCheckBox.TabIndex = 1;
			this.m_skipFilesMoreThanCheckBox.Text = "Skip files more than";
			this.m_skipFilesMoreThanCheckBox.UseVisualStyleBackColor = true;
			this.m_skipFilesMoreThanCheckBox.CheckedChanged += new System.EventHandler(this.m_filterSkipFilesMoreChecked_CheckedChanged);
			// 
			// m_skipFilesMoreThanUpDown
			// 
			this.m_skipFilesMoreThanUpDown.Enabled = false;
			this.m_skipFilesMoreThanUpDown.Location = new System.Drawing.Point(162, 27);
			this.m_skipFilesMoreThanUpDown.Name = "m_skipFilesMoreThanUpDown";
			this.m_skipFilesMoreThanUpDown.Size = new System.Drawing.Size(71, 21);
			this.m_skipFilesMoreThanUpDown.TabIndex = 2;
			// 
			// m_skippingFileSizeUnits
			// 
			this.m_skippingFileSizeUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_skippingFileSizeUnits.Enabled = false;
			this.m_skippingFileSizeUnits.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_skippingFileSizeUnits.FormattingEnabled = true;
			this.m_skippingFileSizeUnits.Items.AddRange(new object[] {
            "Bytes",
            "KB",
            "MB",
            "GB"});
			this.m_skippingFileSizeUnits.Location = new System.Drawing.Point(239, 27);
			this.m_skippingFileSizeUnits.Name = "m_skippingFileSizeUnits";
			this.m_skippingFileSizeUnits.Size = new System.Drawing.Size(80, 21);
			this.m_skippingFileSizeUnits.TabIndex = 3;
			this.m_skippingFileSizeUnits.SelectedIndexChanged += new System.EventHandler(delegate(object sender, System.EventArgs e)
				{
					if (!this.m_updatingVisuals)
					{
						this.m_folderCompareOptions.SkippingFilesMoreThenBytes =
							(long)((double)this.m_skipFilesMoreThanUpDown.Value * System.Math.Pow(1024, this.m_skippingFileSizeUnits.SelectedIndex));
					}
				});
			// 
			// m_useIncludeFileFilterCheckBox
			// 
			this.m_useIncludeFileFilterCheckBox.AutoSize = true;
			this.m_useIncludeFileFilterCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_useIncludeFileFilterCheckBox.Location = new System.Drawing.Point(3, 54);
			this.m_useIncludeFileFilterCheckBox.Name = "m_useIncludeFileFilterCheckBox";
			this.m_useIncludeFileFilterCheckBox.Size = new System.Drawing.Size(199, 18);
			this.m_useIncludeFileFilterCheckBox.TabIndex = 4;
			this.m_useIncludeFileFilterCheckBox.Text = "Compare only files with name:";
			this.m_useIncludeFileFilterCheckBox.UseVisualStyleBackColor = true;
			this.m_useIncludeFileFilterCheckBox.CheckedChanged += new System.EventHandler(delegate(object sender, System.EventArgs e)
				{
					this.m_folderCompareOptions.UseIncludeFileFilter = this.m_useIncludeFileFilterCheckBox.Checked;
					this.m_includeFileFilterBox.Enabled = this.m_useIncludeFileFilterCheckBox.Checked;
				});
			// 
			// m_useExcludeFileFilterCheckBox
			// 
			this.m_useExcludeFileFilterCheckBox.AutoSize = true;
			this.m_useExcludeFileFilterCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_useExcludeFileFilterCheckBox.Location = new System.Drawing.Point(3, 102);
			this.m_useExcludeFileFilterCheckBox.Name = "m_useExcludeFileFilterCheckBox";
			this.m_useExcludeFileFilterCheckBox.Size = new System.Drawing.Size(201, 18);
			this.m_useExcludeFileFilterCheckBox.TabIndex = 6;
			this.m_useExcludeFileFilterCheckBox.Text = "Exclude files with the same name:";
			this.m_useExcludeFileFilterCheckBox.UseVisualStyleBackColor = true;
			this.m_useExcludeFileFilterCheckBox.CheckedChanged += new System.EventHandler(this.m_useExcludeFileFilterCheckBox_CheckedChanged);
			// 
			// m_useExcludeFolderFilterCheckBox
			// 
			this.m_useExcludeFolderFilterCheckBox.AutoSize = true;
			this.m_useExcludeFolderFilterCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_useExcludeFolderFilterCheckBox.Location = new System.Drawing.Point(3, 150);
			this.m_useExcludeFolderFilterCheckBox.Name = "m_useExcludeFolderFilterCheckBox";
			this.m_useExcludeFolderFilterCheckBox.Size = new System.Drawing.Size(215, 18);
			this.m_useExcludeFolderFilterCheckBox.TabIndex = 8;
			this.m_useExcludeFolderFilterCheckBox.Text = "Exclude folders with the same name:";
			this.m_useExcludeFolderFilterCheckBox.UseVisualStyleBackColor = true;
			this.m_useExcludeFolderFilterCheckBox.CheckedChanged += new System.EventHandler(this.m_useExcludeFolderFilterCheckBox_CheckedChanged);
			// 
			// FolderFilterPageControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.m_skipSystemCheckBox);
			this.Controls.Add(this.m_skipFilesMoreThanCheckBox);
			this.Controls.Add(this.m_skipFilesMoreThanUpDown);
			this.Controls.Add(this.m_skippingFileSizeUnits);
			this.Controls.Add(this.m_useIncludeFileFilterCheckBox);
			this.Controls.Add(this.m_includeFileFilterBox);
			this.Controls.Add(this.m_useExcludeFileFilterCheckBox);
			this.Controls.Add(this.m_excludeFileFilterBox);
			this.Controls.Add(this.m_useExcludeFolderFilterCheckBox);
			this.Controls.Add(this.m_excludeFolderFilterBox);
			this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.Name = "FolderFilterPageControl";
			this.Size = new System.Drawing.Size(443, 290);
			this.Load += new System.EventHandler(this.ComparerFilterPageControl_Load);
			((System.ComponentModel.ISupportInitialize)(this.m_skipFilesMoreThanUpDown)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
