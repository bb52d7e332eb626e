/*
 * Modal dialog that asks whether to send an error report and offers checkboxes to restart the
 * product and to close the application. The constructor picks the header and caption texts from
 * resource strings depending on whether the application crashed. It then turns the link label text
 * between the <s> and </s> markers into a link that opens the supplied details form. The checkbox
 * states are read through IsRestartChecked and IsImproveChecked.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.CodeCompare;
using Devart.Common;
using System.Globalization;
using Devart.Shell.Controls;
using System.ComponentModel;

namespace Devart.CodeCompare.Vs {
	internal sealed class ErrorReportForm : Form {
		private DetailsForm supportService;
		private Button btnYes;
		private Button btnNo;
		private Label lblReportHeader;
		private Label lblWarning;
		private Label lblImproveCaption;
		private PictureBox pictureBox;
		private CheckBox cbRestartWhenClose;
		private Label lblRestartCaption;
		private LinkLabel linkLabel;
		private Label lblHeaderBase;
		private LineControl lineControl;
		private CheckBox cbCloseApp;
		private Container behaviorBuilder = null;

		public ErrorReportForm(string productName, string errorCaption, DetailsForm supportService,
			bool appIsCrushed, bool restartWhenClose, System.Drawing.Image image) {

			this.InitializeComponent();
			this.lblReportHeader.Font = MiscUtils.FontTahomaBold;
			this.lblWarning.Font = MiscUtils.FontTahomaBold;
			this.supportService = supportService;

			if(appIsCrushed) {
				this.lblReportHeader.Text = String.Format(CultureInfo.CurrentCulture,
					StringsRes.ErrorReportForm_FatalErrorHeader, errorCaption);
				this.lblRestartCaption.Text = StringsRes.ErrorReportForm_Apologize;
			}
			else {
				this.lblReportHeader.Text = String.Format(CultureInfo.CurrentCulture,
					StringsRes.ErrorReportForm_ErrorHeader, errorCaption);
				this.lblRestartCaption.Text = StringsRes.ErrorReportForm_RestartWarning;
			}

			this.cbRestartWhenClose.Text = String.Format(StringsRes.ErrorReportForm_Restart, productName);
			this.cbRestartWhenClose.Checked = restartWhenClose;
			this.lblImproveCaption.Text = String.Format(CultureInfo.CurrentCulture, StringsRes.ErrorReportForm_Improve, errorCaption);

			// Removes the markers and links the text between them. For example, "ab<s>cd</s>"
			// becomes "abcd" with a link at 2 of length 2. If only the opening marker is found, it
			// is removed and no link is added.
			int index = this.linkLabel.Text.IndexOf("<s>", StringComparison.InvariantCultureIgnoreCase);
			if(index >= 0) {
				this.linkLabel.Text = this.linkLabel.Text.Remove(index, 3);
				int end = this.linkLabel.Text.IndexOf("</s>", StringComparison.InvariantCultureIgnoreCase);
				if(end >= 0) {
					this.linkLabel.Text = this.linkLabel.Text.Remove(end, 4);
					this.linkLabel.Links.Add(index, end - index);
				}
			}

			this.Text = errorCaption;
			this.pictureBox.Image = image;
		}

		public bool IsRestartChecked() {
			return cbRestartWhenClose.Checked;
		}

		public bool IsImproveChecked() {
			// Returns the state of the close-application checkbox, which starts checked.
			return cbCloseApp.Checked;
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (behaviorBuilder != null)) {
				behaviorBuilder.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Escape cancels the dialog even though the form has no control box.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData) {
			if(keyData == Keys.Escape) {
				DialogResult = DialogResult.Cancel;
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		private void InitializeComponent() {
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.btnYes = new System.Windows.Forms.Button();
			this.btnNo = new System.Windows.Forms.Button();
			this.lblReportHeader = new System.Windows.Forms.Label();
			this.lblRestartCaption = new System.Windows.Forms.Label();
			this.cbRestartWhenClose = new System.Windows.Forms.CheckBox();
			this.lblWarning = new System.Windows.Forms.Label();
			this.lblImproveCaption = new System.Windows.Forms.Label();
			this.linkLabel = new System.Windows.Forms.LinkLabel();
			this.lblHeaderBase = new System.Windows.Forms.Label();
			this.lineControl = new Devart.Shell.Controls.LineControl();
			this.cbCloseApp = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBox
			// 
			this.pictureBox.BackColor = System.Drawing.SystemColors.Window;
			this.pictureBox.Location = new System.Drawing.Point(352, 8);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(48, 48);
			this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox.TabIndex = 0;
			this.pictureBox.TabStop = false;
			// 
			// btnYes
			// 
			this.btnYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.btnYes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnYes.Location = new System.Drawing.Point(160, 240);
			this.btnYes.Name = "btnYes";
			this.btnYes.Size = new System.Drawing.Size(115, 25);
			this.btnYes.TabIndex = 3;
			this.btnYes.Text = "&Send Report";
			// 
			// btnNo
			// 
			this.btnNo.DialogResult = System.Windows.Forms.DialogResult.No;
			this.btnNo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnNo.Location = new System.Drawing.Point(285, 240);
			this.btnNo.Name = "btnNo";
			this.btnNo.Size = new System.Drawing.Size(115, 25);
			this.btnNo.TabIndex = 4;
			this.btnNo.Text = "Do &Not Send";
			// 
			// lblReportHeader
			// 
			this.lblReportHeader.BackColor = System.Drawing.SystemColors.Window;
			this.lblReportHeader.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblReportHeader.Location = new System.Drawing.Point(15, 8);
			this.lblReportHeader.Name = "lblReportHeader";
			this.lblReportHeader.Size = new System.Drawing.Size(313, 48);
			this.lblReportHeader.TabIndex = 4;
			this.lblReportHeader.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblRestartCaption
			// 
			this.lblRestartCaption.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblRestartCaption.Location = new System.Drawing.Point(22, 72);
			this.lblRestartCaption.Name = "lblRestartCaption";
			this.lblRestartCaption.Size = new System.Drawing.Size(378, 30);
			this.lblRestartCaption.TabIndex = 5;
			// 
			// cbRestartWhenClose
			// 
			this.cbRestartWhenClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbRestartWhenClose.Location = new System.Drawing.Point(22, 107);
			this.cbRestartWhenClose.Name = "cbRestartWhenClose";
			this.cbRestartWhenClose.Size = new System.Drawing.Size(266, 23);
			this.cbRestartWhenClose.TabIndex = 0;
			// 
			// lblWarning
			// 
			this.lblWarning.AutoSize = true;
			this.lblWarning.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblWarning.Location = new System.Drawing.Point(22, 135);
			this.lblWarning.Name = "lblWarning";
			this.lblWarning.Size = new System.Drawing.Size(182, 13);
			this.lblWarning.TabIndex = 7;
			this.lblWarning.Text = "Contribute the Information to";
			// 
			// lblImproveCaption
			// 
			this.lblImproveCaption.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblImproveCaption.Location = new System.Drawing.Point(22, 152);
			this.lblImproveCaption.Name = "lblImproveCaption";
			this.lblImproveCaption.Size = new System.Drawing.Size(362, 26);
			this.lblImproveCaption.TabIndex = 8;
			// 
			// linkLabel
			// 
			this.linkLabel.AutoSize = true;
			this.linkLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.linkLabel.Location = new System.Drawing.Point(22, 216);
			this.linkLabel.Name = "linkLabel";
			this.linkLabel.Size = new System.Drawing.Size(312, 13);
			this.linkLabel.TabIndex = 2;
			this.linkLabel.TabStop = true;
			this.linkLabel.Text = "See what data was collected about this&s=issue and how it will be used&/s";
			this.linkLabel.LinkClicked += delegate(object sender_, LinkLabelLinkClickedEventArgs e_) {
				supportService.ShowDialog(this);
			};
			// 
			// lblHeaderBase
			// 
			this.lblHeaderBase.BackColor = System.Drawing.SystemColors.Window;
			this.lblHeaderBase.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblHeaderBase.Location = new System.Drawing.Point(0, 0);
			this.lblHeaderBase.Name = "lblHeaderBase";
			this.lblHeaderBase.Size = new System.Drawing.Size(416, 60);
			this.lblHeaderBase.TabIndex = 11;
			// 
			// lineControl
			// 
			this.lineControl.BackColor = System.Drawing.SystemColors.Window;
			this.lineControl.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lineControl.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lineControl.Location = new System.Drawing.Point(0, 60);
			this.lineControl.Name = "lineControl";
			this.lineControl.Size = new System.Drawing.Size(416, 2);
			this.lineControl.TabIndex = 2;
			this.lineControl.Vertical = false;
			// 
			// cbCloseApp
			// 
			this.cbCloseApp.Checked = true;
			this.cbCloseApp.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbCloseApp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbCloseApp.Location = new System.Drawing.Point(22, 184);
			this.cbCloseApp.Name = "cbCloseApp";
			this.cbCloseApp.Size = new System.Drawing.Size(266, 23);
			this.cbCloseApp.TabIndex = 1;
			this.cbCloseApp.Text = "Close application";
			// 
			// ErrorReportForm
			// 
			this.AcceptButton = this.btnNo;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(410, 271);
			this.ControlBox = false;
			this.Controls.Add(this.cbCloseApp);
			this.Controls.Add(this.lineControl);
			this.Controls.Add(this.linkLabel);
			this.Controls.Add(this.lblImproveCaption);
			this.Controls.Add(this.lblWarning);
			this.Controls.Add(this.cbRestartWhenClose);
			this.Controls.Add(this.lblRestartCaption);
			this.Controls.Add(this.lblReportHeader);
			this.Controls.Add(this.btnNo);
			this.Controls.Add(this.btnYes);
			this.Controls.Add(this.pictureBox);
			this.Controls.Add(this.lblHeaderBase);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ErrorReportForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ErrorReportForm_Closing);
			this.Load += delegate(Object sender, EventArgs e) {
				this.ActiveControl = cbRestartWhenClose;
			};

			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Releases the details form reference when the dialog closes.
		/// </summary>
		private void ErrorReportForm_Closing(object sender, CancelEventArgs e) {
			this.supportService = null;
		}
	}
}
