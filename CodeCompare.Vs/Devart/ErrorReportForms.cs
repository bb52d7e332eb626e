/*
 * Three WinForms dialogs used when an error is reported. ErrorReportForm asks whether to send the
 * report and exposes two check boxes (restart, add details) that the caller reads after it closes.
 * Its link opens the ErrorReportContentsForm passed to its constructor, which displays a
 * caller-supplied control. AdditionalInfoForm collects reproduction steps and free comments.
 */
namespace Devart
{
  using System;
  using System.Drawing;
  using System.Globalization;
  using System.Windows.Forms;
  using Devart.CodeCompare;
  using Devart.Common;
  using Devart.Shell.Controls;
#nullable enable

/// <summary>
/// Modal form whose OK button closes it with DialogResult.Yes rather than OK, so a caller must test
/// for Yes; Cancel and the Escape key (through CancelButton) give Cancel.
/// </summary>
internal class AdditionalInfoForm : System.Windows.Forms.Form
{
    private System.ComponentModel.Container components = null;
    private System.Windows.Forms.Label lbSteps;
    private System.Windows.Forms.Label lbComments;
    private System.Windows.Forms.Button btOk;
    private System.Windows.Forms.Button btCancel;
    private System.Windows.Forms.TextBox edSteps;
    private System.Windows.Forms.TextBox edComments;

    public AdditionalInfoForm()
    {
        InitializeComponent();
    }

    public string Steps
    {
        // Each bare line feed becomes Environment.NewLine so the text has platform line breaks
        // when placed in the report.
        get { return edSteps.Text.Replace("\n", Environment.NewLine); }
    }

    public string Comments
    {
        get { return edComments.Text.Replace("\n", Environment.NewLine); }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
            components.Dispose();
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        lbSteps = new System.Windows.Forms.Label();
        lbComments = new System.Windows.Forms.Label();
        btOk = new System.Windows.Forms.Button();
        btCancel = new System.Windows.Forms.Button();
        edSteps = new System.Windows.Forms.TextBox();
        edComments = new System.Windows.Forms.TextBox();
        SuspendLayout();
        // 
        // lbSteps
        // 
        lbSteps.FlatStyle = System.Windows.Forms.FlatStyle.System;
        lbSteps.Location = new System.Drawing.Point(8, 9);
        lbSteps.Name = "lbSteps";
        lbSteps.Size = new Size(380, 16);
        lbSteps.TabIndex = 5;
        lbSteps.Text = "Steps to reproduce the problem:";
        // 
        // lbComments
        // 
        lbComments.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        lbComments.FlatStyle = System.Windows.Forms.FlatStyle.System;
        lbComments.Location = new System.Drawing.Point(8, 176);
        lbComments.Name = "lbComments";
        lbComments.Size = new Size(380, 16);
        lbComments.TabIndex = 7;
        lbComments.Text = "Comments:";
        // 
        // btOk
        // 
        btOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        btOk.DialogResult = System.Windows.Forms.DialogResult.Yes;
        btOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
        btOk.Location = new System.Drawing.Point(176, 358);
        btOk.Name = "btOk";
        btOk.Size = new Size(80, 25);
        btOk.TabIndex = 3;
        btOk.Text = "OK";
        // 
        // btCancel
        // 
        btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        btCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
        btCancel.Location = new System.Drawing.Point(264, 358);
        btCancel.Name = "btCancel";
        btCancel.Size = new Size(80, 25);
        btCancel.TabIndex = 4;
        btCancel.Text = "Cancel";
        // 
        // edSteps
        // 
        edSteps.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        edSteps.Location = new System.Drawing.Point(8, 25);
        edSteps.Multiline = true;
        edSteps.Name = "edSteps";
        edSteps.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
        edSteps.Size = new Size(336, 144);
        edSteps.TabIndex = 1;
        // 
        // edComments
        // 
        edComments.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        edComments.Location = new System.Drawing.Point(8, 192);
        edComments.Multiline = true;
        edComments.Name = "edComments";
        edComments.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
        edComments.Size = new Size(336, 152);
        edComments.TabIndex = 2;
        // 
        // AdditionalInfoForm
        // 
        CancelButton = btCancel;
        ClientSize = new Size(352, 389);
        Controls.AddRange(new System.Windows.Forms.Control[] { edComments, edSteps, lbComments, lbSteps, btCancel, btOk });
        MinimumSize = new Size(360, 416);
        ShowIcon = false;
        Name = "AdditionalInfoForm";
        Text = "Additional Information";
        ResumeLayout(false);

    }
}

#nullable disable
/// <summary>
/// Send closes with Yes, Don't Send with No, and Escape with Cancel. AcceptButton is Don't Send, so
/// pressing Enter declines to send.
/// </summary>
internal class ErrorReportForm : System.Windows.Forms.Form
{
    /// <summary>
    /// Markers in the link label's text. The constructor removes them and makes the text between
    /// them the clickable link.
    /// </summary>
    private const string LinkOpenTag = "<@>";
    private const string LinkCloseTag = "</@>";

    private ErrorReportContentsForm reportContents;
    private Button btSend;
    private Button btDontSend;
    private Label lbHeader;
    private Label lbTell;
    private Label lbImprove;
    private PictureBox pctLogo;
    private CheckBox chkRestart;
    private Label lbLostInfo;
    private LinkLabel lbSeeReport;
    private Label lbTopPart;
    private LineControl lbTopPan;
    private CheckBox chkAddition;
    private System.ComponentModel.Container components = null;

    public ErrorReportForm(string appName, string prodName, ErrorReportContentsForm repContents, bool isTerminating, bool adviseRestart, Image icon)
    {
        InitializeComponent();

        lbHeader.Font = MiscUtils.FontTahomaBold;
        lbTell.Font = MiscUtils.FontTahomaBold;


        reportContents = repContents;

        if (isTerminating)
        {
            lbHeader.Text = string.Format(CultureInfo.CurrentCulture, StringsRes.ErrorReportForm_FatalErrorHeader, prodName);
            lbLostInfo.Text = StringsRes.ErrorReportForm_Apologize;
        }
        else
        {
            lbHeader.Text = string.Format(CultureInfo.CurrentCulture, StringsRes.ErrorReportForm_ErrorHeader, prodName);
            lbLostInfo.Text = StringsRes.ErrorReportForm_RestartWarning;
        }

        chkRestart.Text = string.Format(StringsRes.ErrorReportForm_Restart, appName);
        chkRestart.Checked = adviseRestart;

        lbImprove.Text = string.Format(CultureInfo.CurrentCulture, StringsRes.ErrorReportForm_Improve, prodName);

        // Example with the designer text: the open tag starts at 45 and is removed first. The
        // close tag is then found at 55 in the shortened string, giving a link over "click here"
        // (start 45, length 10). Searching after the first removal keeps both offsets in the text
        // actually shown.
        int linkPos = lbSeeReport.Text.IndexOf(LinkOpenTag, StringComparison.InvariantCultureIgnoreCase);
        if (linkPos >= 0)
        {
            lbSeeReport.Text = lbSeeReport.Text.Remove(linkPos, LinkOpenTag.Length);
            int linkEnd = lbSeeReport.Text.IndexOf(LinkCloseTag, StringComparison.InvariantCultureIgnoreCase);
            if (linkEnd >= 0)
            {
                lbSeeReport.Text = lbSeeReport.Text.Remove(linkEnd, LinkCloseTag.Length);
                lbSeeReport.Links.Add(linkPos, linkEnd - linkPos);
            }
        }

        Text = prodName;
        pctLogo.Image = icon;
    }

    public bool NeedRestart
    {
        get { return chkRestart.Checked; }
    }

    public bool ShowAdditional
    {
        get { return chkAddition.Checked; }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
            components.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    /// The form sets no CancelButton and has no control box, so Escape is handled here. It yields
    /// Cancel, which differs from Don't Send's No.
    /// </summary>
    protected override bool ProcessDialogKey(Keys keyData)
    {
        if (keyData == Keys.Escape)
        {
            DialogResult = DialogResult.Cancel;
            return true;
        }
        return base.ProcessDialogKey(keyData);
    }

    private void InitializeComponent()
    {
        pctLogo = new System.Windows.Forms.PictureBox();
        btSend = new Button();
        btDontSend = new Button();
        lbHeader = new Label();
        lbLostInfo = new Label();
        chkRestart = new CheckBox();
        lbTell = new Label();
        lbImprove = new Label();
        lbSeeReport = new LinkLabel();
        lbTopPart = new Label();
        lbTopPan = new LineControl();
        chkAddition = new CheckBox();
        ((System.ComponentModel.ISupportInitialize)(pctLogo)).BeginInit();
        SuspendLayout();
        // 
        // pctLogo
        // 
        pctLogo.BackColor = System.Drawing.SystemColors.Window;
        pctLogo.Location = new System.Drawing.Point(352, 8);
        pctLogo.Name = "pctLogo";
        pctLogo.Size = new Size(48, 48);
        pctLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
        pctLogo.TabIndex = 0;
        pctLogo.TabStop = false;
        // 
        // btSend
        // 
        btSend.DialogResult = System.Windows.Forms.DialogResult.Yes;
        btSend.FlatStyle = System.Windows.Forms.FlatStyle.System;
        btSend.Location = new System.Drawing.Point(160, 240);
        btSend.Name = "btSend";
        btSend.Size = new Size(115, 25);
        btSend.TabIndex = 3;
        btSend.Text = "&Send Error Report";
        // 
        // btDontSend
        // 
        btDontSend.DialogResult = System.Windows.Forms.DialogResult.No;
        btDontSend.FlatStyle = System.Windows.Forms.FlatStyle.System;
        btDontSend.Location = new System.Drawing.Point(285, 240);
        btDontSend.Name = "btDontSend";
        btDontSend.Size = new Size(115, 25);
        btDontSend.TabIndex = 4;
        btDontSend.Text = "&Don't Send";
        // 
        // lbHeader
        // 
        lbHeader.BackColor = System.Drawing.SystemColors.Window;
        lbHeader.FlatStyle = System.Windows.Forms.FlatStyle.System;
        lbHeader.Location = new System.Drawing.Point(15, 8);
        lbHeader.Name = "lbHeader";
        lbHeader.Size = new Size(313, 48);
        lbHeader.TabIndex = 4;
        lbHeader.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // lbLostInfo
        // 
        lbLostInfo.FlatStyle = System.Windows.Forms.FlatStyle.System;
        lbLostInfo.Location = new System.Drawing.Point(22, 72);
        lbLostInfo.Name = "lbLostInfo";
        lbLostInfo.Size = new Size(378, 30);
        lbLostInfo.TabIndex = 5;
        // 
        // chkRestart
        // 
        chkRestart.FlatStyle = System.Windows.Forms.FlatStyle.System;
        chkRestart.Location = new System.Drawing.Point(22, 107);
        chkRestart.Name = "chkRestart";
        chkRestart.Size = new Size(266, 23);
        chkRestart.TabIndex = 0;
        // 
        // lbTell
        // 
        lbTell.AutoSize = true;
        lbTell.FlatStyle = System.Windows.Forms.FlatStyle.System;
        lbTell.Location = new System.Drawing.Point(22, 135);
        lbTell.Name = "lbTell";
        lbTell.Size = new Size(182, 13);
        lbTell.TabIndex = 7;
        lbTell.Text = "Please tell Devart about this problem.";
        // 
        // lbImprove
        // 
        lbImprove.FlatStyle = System.Windows.Forms.FlatStyle.System;
        lbImprove.Location = new System.Drawing.Point(22, 152);
        lbImprove.Name = "lbImprove";
        lbImprove.Size = new Size(362, 26);
        lbImprove.TabIndex = 8;
        // 
        // lbSeeReport
        // 
        lbSeeReport.AutoSize = true;
        lbSeeReport.FlatStyle = System.Windows.Forms.FlatStyle.System;
        lbSeeReport.Location = new System.Drawing.Point(22, 216);
        lbSeeReport.Name = "lbSeeReport";
        lbSeeReport.Size = new Size(312, 13);
        lbSeeReport.TabIndex = 2;
        lbSeeReport.TabStop = true;
        lbSeeReport.Text = "To see what data this error report contains, <@>click here</@>.";
        lbSeeReport.LinkClicked += new LinkLabelLinkClickedEventHandler(lblInfo_LinkClicked);
        // 
        // lbTopPart
        // 
        lbTopPart.BackColor = System.Drawing.SystemColors.Window;
        lbTopPart.FlatStyle = System.Windows.Forms.FlatStyle.System;
        lbTopPart.Location = new System.Drawing.Point(0, 0);
        lbTopPart.Name = "lbTopPart";
        lbTopPart.Size = new Size(416, 60);
        lbTopPart.TabIndex = 11;
        // 
        // lbTopPan
        // 
        lbTopPan.BackColor = System.Drawing.SystemColors.Window;
        lbTopPan.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        lbTopPan.FlatStyle = System.Windows.Forms.FlatStyle.System;
        lbTopPan.Location = new System.Drawing.Point(0, 60);
        lbTopPan.Name = "lbTopPan";
        lbTopPan.Size = new Size(416, 2);
        lbTopPan.TabIndex = 2;
        lbTopPan.Vertical = false;
        // 
        // chkAddition
        // 
        chkAddition.Checked = true;
        chkAddition.CheckState = System.Windows.Forms.CheckState.Checked;
        chkAddition.FlatStyle = System.Windows.Forms.FlatStyle.System;
        chkAddition.Location = new System.Drawing.Point(22, 184);
        chkAddition.Name = "chkAddition";
        chkAddition.Size = new Size(266, 23);
        chkAddition.TabIndex = 1;
        chkAddition.Text = "S&pecify additional information";
        // 
        // ErrorReportForm
        // 
        AcceptButton = btDontSend;
        AutoScaleDimensions = new SizeF(96F, 96F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        ClientSize = new Size(410, 271);
        ControlBox = false;
        Controls.Add(chkAddition);
        Controls.Add(lbTopPan);
        Controls.Add(lbSeeReport);
        Controls.Add(lbImprove);
        Controls.Add(lbTell);
        Controls.Add(chkRestart);
        Controls.Add(lbLostInfo);
        Controls.Add(lbHeader);
        Controls.Add(btDontSend);
        Controls.Add(btSend);
        Controls.Add(pctLogo);
        Controls.Add(lbTopPart);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "ErrorReportForm";
        ShowInTaskbar = false;
        StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        Closing += new System.ComponentModel.CancelEventHandler(ReportForm_Closing);
        Load += new System.EventHandler(ReportForm_Load);
        ((System.ComponentModel.ISupportInitialize)(pctLogo)).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }

    private void ReportForm_Load(object sender, System.EventArgs e)
    {
        // Initial focus goes to the restart check box rather than to either button.
        ActiveControl = chkRestart;
    }

    private void ReportForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // Only the reference is cleared; this handler does not dispose the contents form.
        reportContents = null;
    }

    private void lblInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        // Shown modally over this form, reusing the same instance on every click.
        reportContents.ShowDialog(this);
    }
}

#nullable enable
internal class ErrorReportContentsForm : System.Windows.Forms.Form
{
    private Button btClose;
    private Control contentControl;
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// The control must be stored before InitializeComponent, which sizes it to 480x320 above the
    /// Close button and adds it to the form.
    /// </summary>
    public ErrorReportContentsForm(Control contentControl)
    {
        this.contentControl = contentControl;
        InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
            components.Dispose();
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        var resources = new System.Resources.ResourceManager(typeof(ErrorReportContentsForm));
        btClose = new Button();
        SuspendLayout();
        // 
        // btClose
        // 
        btClose.DialogResult = System.Windows.Forms.DialogResult.OK;
        btClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
        btClose.Location = new System.Drawing.Point(400, 320);
        btClose.Name = "btClose";
        btClose.Size = new Size(70, 25);
        btClose.TabIndex = 0;
        btClose.Text = "&Close";
        // 
        // contentControl
        // 
        contentControl.Location = new System.Drawing.Point(0, 0);
        contentControl.Name = "contentControl";
        contentControl.Size = new Size(480, 320);
        contentControl.TabIndex = 1;
        Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        // 
        // ErrorReportContentsForm
        // 
        AcceptButton = btClose;
        CancelButton = btClose;
        ClientSize = new Size(480, 355);
        ControlBox = false;
        Controls.AddRange(new Control[] { contentControl, btClose });
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        Icon = new Icon(typeof(ErrorReportContentsForm).Assembly.GetManifestResourceStream("Resources.App.ico"));
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "ErrorReportContentsForm";
        Text = "Error Report Contents";
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterScreen;
        Load += new EventHandler(ReportContentsForm_Load);
        ResumeLayout(false);

    }

    /// <summary>
    /// Focus starts on Close, which is both AcceptButton and CancelButton, so Enter or Escape
    /// dismisses the form.
    /// </summary>
    private void ReportContentsForm_Load(object? sender, EventArgs e)
    {
        ActiveControl = btClose;
    }
}
#nullable disable
}
