/*
 * Shows report text and a list of included files in two read-only boxes, which Initialize fills
 * after construction has built the layout.
 */
using System.Windows.Forms;

namespace Devart {
  internal class ErrorContentControl : Control {
    private Label lReportInfo;
    private TextBox edReportText;
    private Label lFileReport;
    private TextBox edIncludeFiles;
    public ErrorContentControl() {
      InitializeComponent();
    }

    public void Initialize(string content, string fileList) {
      edReportText.Text = content;
      edIncludeFiles.Text = fileList;
    }

    #region Component Designer generated code
    private void InitializeComponent() {
      this.lReportInfo = new System.Windows.Forms.Label();
      this.lFileReport = new System.Windows.Forms.Label();
      this.edReportText = new System.Windows.Forms.TextBox();
      this.edIncludeFiles = new System.Windows.Forms.TextBox();
      this.SuspendLayout();
      // 
      // lReportInfo
      // 
      this.lReportInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.lReportInfo.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lReportInfo.Location = new System.Drawing.Point(10, 8);
      this.lReportInfo.Name = "lReportInfo";
      this.lReportInfo.Size = new System.Drawing.Size(395, 15);
      this.lReportInfo.TabIndex = 1;
      this.lReportInfo.Text = "The following information about your process will be reported.";
      // 
      // lFileReport
      // 
      this.lFileReport.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)
                  | System.Windows.Forms.AnchorStyles.Bottom)));
      this.lFileReport.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lFileReport.Location = new System.Drawing.Point(10, 232);
      this.lFileReport.Name = "lFileReport";
      this.lFileReport.Size = new System.Drawing.Size(464, 16);
      this.lFileReport.TabIndex = 3;
      this.lFileReport.Text = "The following files will be included in this report:";
      // 
      // edReportText
      // 
      this.edReportText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.edReportText.Location = new System.Drawing.Point(8, 24);
      this.edReportText.Multiline = true;
      this.edReportText.Name = "edReportText";
      this.edReportText.ReadOnly = true;
      this.edReportText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.edReportText.Size = new System.Drawing.Size(464, 200);
      this.edReportText.TabIndex = 1;
      this.edReportText.Text = "";
      this.edReportText.WordWrap = false;
      this.edReportText.KeyDown += new System.Windows.Forms.KeyEventHandler(this.edReportText_KeyDown);
      // 
      // edIncludeFiles
      // 
      this.edIncludeFiles.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.edIncludeFiles.Location = new System.Drawing.Point(8, 248);
      this.edIncludeFiles.Multiline = true;
      this.edIncludeFiles.Name = "edIncludeFiles";
      this.edIncludeFiles.ReadOnly = true;
      this.edIncludeFiles.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
      this.edIncludeFiles.Size = new System.Drawing.Size(464, 64);
      this.edIncludeFiles.TabIndex = 2;
      this.edIncludeFiles.Text = "";
      this.edIncludeFiles.KeyDown += new System.Windows.Forms.KeyEventHandler(this.edReportText_KeyDown);
      // 
      // ErrorContentControl
      // 
      this.ClientSize = new System.Drawing.Size(480, 320);
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
                this.edIncludeFiles,
                this.edReportText,
                this.lFileReport,
                this.lReportInfo});
      this.Name = "ErrorContentControl";
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// Both boxes share this handler, so Ctrl+A selects all of the sender's text.
    /// </summary>
    private void edReportText_KeyDown(object sender, KeyEventArgs e) {
      if (e.KeyCode == Keys.A && e.Control) {
        ((TextBox)sender).SelectAll();
      }
    }
  }
}
