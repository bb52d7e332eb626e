/*
 * Shows a modal dialog with the current product's license status. The static Show gets the global
 * product info, builds the form and runs it modally. The constructor lays out the controls and
 * fills in default text. It then picks one of three variants by license type, which replace the
 * title, the header and the supporting labels. Most captions are resource strings stored as Base64
 * and decoded as UTF-8 by DecodeBase64. The buttons open a web link, close the dialog, or hand off
 * to LicenseForm for key entry.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using Devart.CodeCompare;
using Devart.Common;

internal sealed class LicenseDialog : Form
{
  /// <summary>
  /// Supplies the license state, the day count and the logo image; it is set once in the
  /// constructor, before any control text is filled in.
  /// </summary>
  private readonly CodeCompareProductInfo m_productInfo;
  private IContainer components;
  private PictureBox picLogo;
  private Button btnClose;
  private Button btnPurchase;
  private Button btnEnterKey;
  private Panel panel1;
  private Panel panel4;
  private Panel panel3;
  private Label label6;
  private LinkLabel linkVersionUpdate;
  private Panel panel2;
  private Label lblHeader;
  private Label lblDaysExpired;

  /// <summary>
  /// The order matters: the controls must exist before LocalizeControls sets their text, and the
  /// variant methods run last so their text overrides those defaults. License types not listed in
  /// the switch keep the default text.
  /// </summary>
  private LicenseDialog(CodeCompareProductInfo productInfo)
  {
    this.m_productInfo = productInfo;
    this.InitializeComponent();
    this.LocalizeControls();
    this.ActiveControl = (Control) this.btnPurchase;
    switch (this.m_productInfo.CurrentLicense.LicenseType)
    {
      case LicenseType.Expired:
        this.ShowExpired();
        break;
      // An invalid license is shown with the same title and header as the expiring variant.
      case LicenseType.Invalid:
        this.ShowExpiring();
        break;
      case LicenseType.Unlicensed:
        this.ShowReadOnly();
        break;
    }
  }

  protected override CreateParams CreateParams
  {
    get
    {
      CreateParams createParams = base.CreateParams;
      // -524289 is the complement of 0x80000 (WS_SYSMENU), so this clears that bit and the caption
      // has no system menu or close box. The dialog then closes through its buttons, or through
      // Esc via CancelButton.
      createParams.Style = createParams.Style & -524289;
      return createParams;
    }
  }

  /// <summary>
  /// Does nothing when the global product info is not a CodeCompareProductInfo; otherwise it blocks
  /// until the dialog closes and then disposes it.
  /// </summary>
  public new static void Show()
  {
    CodeCompareProductInfo codeCompareProductInfo = GlobalServices.ProductInfo as CodeCompareProductInfo;
    if (codeCompareProductInfo == null)
      return;
    using (LicenseDialog licenseDialog = new LicenseDialog(codeCompareProductInfo))
      licenseDialog.ShowDialog();
  }

  private void LocalizeControls()
  {
    this.btnPurchase.Text = this.DecodeBase64(StringResources.ResolveString(1190246345));
    this.btnEnterKey.Text = this.DecodeBase64(StringResources.ResolveString(1190246366));
    this.btnClose.Text = this.DecodeBase64(StringResources.ResolveString(1190246387));
    this.lblDaysExpired.Text = this.DecodeBase64(StringResources.ResolveString(1190246396));
    this.linkVersionUpdate.Text = this.DecodeBase64(StringResources.ResolveString(1190245981));
    // The LinkData of the first link is the decoded target that linkVersionUpdate_LinkClicked
    // opens.
    this.linkVersionUpdate.Links[0].LinkData = (object) this.DecodeBase64(StringResources.ResolveString(1190246006));
    // This image is disposed in Dispose, so the form owns it.
    this.picLogo.Image = this.m_productInfo.GetImage(ProductImage.IconLarge);
  }

  private void ShowExpiring()
  {
    this.Text = this.DecodeBase64(StringResources.ResolveString(1190246087));
    this.lblHeader.Text = this.DecodeBase64(StringResources.ResolveString(1190246120));
  }

  private void ShowExpired()
  {
    this.Text = this.DecodeBase64(StringResources.ResolveString(1190246065));
    this.lblHeader.Text = this.DecodeBase64(StringResources.ResolveString(1190245722));
    int daysBeforeExpired = this.m_productInfo.CurrentLicense.DaysBeforeExpired;
    this.label6.Visible = true;
    this.label6.Font = new System.Drawing.Font(this.label6.Font, System.Drawing.FontStyle.Bold);
    // The second format argument is empty when exactly one day is reported; otherwise it is a
    // resolved resource string passed without Base64 decoding. The invariant culture fixes how the
    // number is formatted.
    this.label6.Text = string.Format((IFormatProvider) System.Globalization.CultureInfo.InvariantCulture, this.DecodeBase64(StringResources.ResolveString(1190245651)), new object[2]{ (object) daysBeforeExpired, (object) (daysBeforeExpired == 1 ? string.Empty : StringResources.ResolveString(1190243870)) });
    this.lblDaysExpired.Text = this.DecodeBase64(StringResources.ResolveString(1190245844));
    this.btnClose.Text = this.DecodeBase64(StringResources.ResolveString(1190245813));
    this.ActiveControl = (Control) this.btnClose;
  }

  private void ShowReadOnly()
  {
    this.Text = this.DecodeBase64(StringResources.ResolveString(1190246087));
    this.lblHeader.Text = this.DecodeBase64(StringResources.ResolveString(1190246451));
    this.lblHeader.ForeColor = System.Drawing.Color.Red;
    this.label6.Text = this.DecodeBase64(StringResources.ResolveString(1190246120));
    this.label6.Visible = true;
  }

  /// <summary>
  /// Throws FormatException when the input is not valid Base64; invalid UTF-8 sequences decode to
  /// replacement characters instead of failing.
  /// </summary>
  private string DecodeBase64(string value)
  {
    return Encoding.UTF8.GetString(Convert.FromBase64String(value));
  }

  private void btnClose_Click(object sender, EventArgs e)
  {
    this.Close();
  }

  private void linkVersionUpdate_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
  {
    MiscUtils.OpenDevartLink(e.Link.LinkData.ToString(), StringResources.ResolveString(1190245450));
  }

  private void btnPurchase_Click(object sender, EventArgs e)
  {
    // The dialog closes once the purchase link has been opened.
    MiscUtils.OpenDevartLink(StringResources.ResolveString(1190244293), StringResources.ResolveString(1190245450));
    this.Close();
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      // Releases the logo image fetched in LocalizeControls along with the designer components.
      if (this.picLogo.Image != null)
        this.picLogo.Image.Dispose();
      if (this.components != null)
        this.components.Dispose();
    }
    base.Dispose(disposing);
  }

  /// <summary>
  /// Builds the layout: panel3 holds the logo and the two header labels, panel4 the day-count label
  /// and the link, and panel2 the three buttons docked at the bottom. btnClose is the CancelButton
  /// and has DialogResult.Cancel, so Esc closes the form. The Enter Key handler hides this dialog,
  /// shows LicenseForm and closes this dialog afterwards.
  /// </summary>
  private void InitializeComponent()
  {
    this.btnPurchase = new Button();
    this.btnEnterKey = new Button();
    this.btnClose = new Button();
    this.panel1 = new Panel();
    this.panel2 = new Panel();
    this.panel4 = new Panel();
    this.linkVersionUpdate = new LinkLabel();
    this.lblDaysExpired = new Label();
    this.panel3 = new Panel();
    this.picLogo = new PictureBox();
    this.label6 = new Label();
    this.lblHeader = new Label();
    this.panel1.SuspendLayout();
    this.panel2.SuspendLayout();
    this.panel4.SuspendLayout();
    this.panel3.SuspendLayout();
    ((ISupportInitialize) this.picLogo).BeginInit();
    this.SuspendLayout();
    this.btnPurchase.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
    this.btnPurchase.FlatStyle = FlatStyle.System;
    this.btnPurchase.Location = new System.Drawing.Point(149, 2);
    this.btnPurchase.Name = StringResources.ResolveString(1190245466);
    this.btnPurchase.Size = new System.Drawing.Size(75, 23);
    this.btnPurchase.TabIndex = 5;
    this.btnPurchase.Text = StringResources.ResolveString(1190247651);
    this.btnPurchase.UseVisualStyleBackColor = true;
    this.btnPurchase.Click += new EventHandler(this.btnPurchase_Click);
    this.btnEnterKey.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
    this.btnEnterKey.FlatStyle = FlatStyle.System;
    this.btnEnterKey.Location = new System.Drawing.Point(230, 2);
    this.btnEnterKey.Name = StringResources.ResolveString(1190245487);
    this.btnEnterKey.Size = new System.Drawing.Size(75, 23);
    this.btnEnterKey.TabIndex = 8;
    this.btnEnterKey.Text = StringResources.ResolveString(1190245500);
    this.btnEnterKey.UseVisualStyleBackColor = true;
    this.btnEnterKey.Click += (EventHandler) ((s, e) =>
    {
      this.Visible = false;
      LicenseForm.Show(GlobalServices.ProductInfo);
      this.Close();
    });
    this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
    this.btnClose.DialogResult = DialogResult.Cancel;
    this.btnClose.FlatStyle = FlatStyle.System;
    this.btnClose.Location = new System.Drawing.Point(311, 2);
    this.btnClose.Name = StringResources.ResolveString(1190245389);
    this.btnClose.Size = new System.Drawing.Size(74, 23);
    this.btnClose.TabIndex = 9;
    this.btnClose.Text = StringResources.ResolveString(1190241741);
    this.btnClose.UseVisualStyleBackColor = true;
    this.btnClose.Click += new EventHandler(this.btnClose_Click);
    this.panel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
    this.panel1.Controls.Add((Control) this.panel2);
    this.panel1.Controls.Add((Control) this.panel4);
    this.panel1.Controls.Add((Control) this.panel3);
    this.panel1.Location = new System.Drawing.Point(9, 9);
    this.panel1.Name = StringResources.ResolveString(1190245405);
    this.panel1.Size = new System.Drawing.Size(388, 117);
    this.panel1.TabIndex = 10;
    this.panel2.Controls.Add((Control) this.btnClose);
    this.panel2.Controls.Add((Control) this.btnPurchase);
    this.panel2.Controls.Add((Control) this.btnEnterKey);
    this.panel2.Dock = DockStyle.Bottom;
    this.panel2.Location = new System.Drawing.Point(0, 92);
    this.panel2.Margin = new Padding(3, 0, 3, 0);
    this.panel2.Name = StringResources.ResolveString(1190245423);
    this.panel2.Size = new System.Drawing.Size(388, 25);
    this.panel2.TabIndex = 10;
    this.panel4.Controls.Add((Control) this.linkVersionUpdate);
    this.panel4.Controls.Add((Control) this.lblDaysExpired);
    this.panel4.Dock = DockStyle.Top;
    this.panel4.Location = new System.Drawing.Point(0, 58);
    this.panel4.Margin = new Padding(3, 0, 0, 3);
    this.panel4.Name = StringResources.ResolveString(1190245438);
    this.panel4.Size = new System.Drawing.Size(388, 34);
    this.panel4.TabIndex = 11;
    this.linkVersionUpdate.AutoSize = true;
    this.linkVersionUpdate.Font = new System.Drawing.Font(StringResources.ResolveString(1190243722), 8f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte) 204);
    this.linkVersionUpdate.LinkBehavior = LinkBehavior.HoverUnderline;
    this.linkVersionUpdate.Location = new System.Drawing.Point(10, 20);
    this.linkVersionUpdate.Name = StringResources.ResolveString(1190247342);
    this.linkVersionUpdate.Size = new System.Drawing.Size(58, 13);
    this.linkVersionUpdate.TabIndex = 1;
    this.linkVersionUpdate.TabStop = true;
    this.linkVersionUpdate.Text = StringResources.ResolveString(1190245585);
    this.linkVersionUpdate.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkVersionUpdate_LinkClicked);
    this.lblDaysExpired.AutoSize = true;
    this.lblDaysExpired.FlatStyle = FlatStyle.System;
    this.lblDaysExpired.Font = new System.Drawing.Font(StringResources.ResolveString(1190243722), 8f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (byte) 204);
    this.lblDaysExpired.Location = new System.Drawing.Point(11, 6);
    this.lblDaysExpired.Name = StringResources.ResolveString(1190245601);
    this.lblDaysExpired.Size = new System.Drawing.Size(60, 13);
    this.lblDaysExpired.TabIndex = 0;
    this.lblDaysExpired.Text = StringResources.ResolveString(1190245620);
    this.panel3.Controls.Add((Control) this.picLogo);
    this.panel3.Controls.Add((Control) this.label6);
    this.panel3.Controls.Add((Control) this.lblHeader);
    this.panel3.Dock = DockStyle.Top;
    this.panel3.Location = new System.Drawing.Point(0, 0);
    this.panel3.Name = StringResources.ResolveString(1190245514);
    this.panel3.Size = new System.Drawing.Size(388, 58);
    this.panel3.TabIndex = 12;
    this.picLogo.Location = new System.Drawing.Point(6, 2);
    this.picLogo.Name = StringResources.ResolveString(1190245529);
    this.picLogo.Size = new System.Drawing.Size(48, 48);
    this.picLogo.TabIndex = 0;
    this.picLogo.TabStop = false;
    this.label6.AutoSize = true;
    this.label6.FlatStyle = FlatStyle.System;
    this.label6.Font = new System.Drawing.Font(StringResources.ResolveString(1190243722), 8f);
    this.label6.Location = new System.Drawing.Point(66, 29);
    this.label6.Margin = new Padding(3, 0, 0, 0);
    this.label6.Name = StringResources.ResolveString(1190245548);
    this.label6.Size = new System.Drawing.Size(111, 13);
    this.label6.TabIndex = 1;
    this.label6.Text = StringResources.ResolveString(1190245198);
    this.label6.Visible = false;
    this.lblHeader.AutoSize = true;
    this.lblHeader.FlatStyle = FlatStyle.System;
    this.lblHeader.Font = new System.Drawing.Font(StringResources.ResolveString(1190243722), 8f);
    this.lblHeader.Location = new System.Drawing.Point(66, 10);
    this.lblHeader.Name = StringResources.ResolveString(1190245227);
    this.lblHeader.Size = new System.Drawing.Size(64, 13);
    this.lblHeader.TabIndex = 0;
    this.lblHeader.Text = StringResources.ResolveString(1190245247);
    this.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
    this.AutoScaleMode = AutoScaleMode.Dpi;
    this.CancelButton = (IButtonControl) this.btnClose;
    this.ClientSize = new System.Drawing.Size(406, 138);
    this.Controls.Add((Control) this.panel1);
    this.FormBorderStyle = FormBorderStyle.FixedDialog;
    this.MaximizeBox = false;
    this.MinimizeBox = false;
    this.Name = StringResources.ResolveString(1190245450);
    this.ShowInTaskbar = false;
    this.StartPosition = FormStartPosition.CenterScreen;
    this.Text = StringResources.ResolveString(1190245450);
    this.panel1.ResumeLayout(false);
    this.panel2.ResumeLayout(false);
    this.panel4.ResumeLayout(false);
    this.panel4.PerformLayout();
    this.panel3.ResumeLayout(false);
    this.panel3.PerformLayout();
    ((ISupportInitialize) this.picLogo).EndInit();
    this.ResumeLayout(false);
  }
}
