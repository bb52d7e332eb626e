/*
 * A WinForms options page that edits a private clone of file comparison options rather than the
 * caller's object. SetOptions clones the input and calls UpdateVisuals, which pushes the clone's
 * values into the checkboxes, combo box and track bar. Each control's change handler then writes
 * its new value straight back into the clone. GetOptions copies the clone into a target object
 * inside a BeginUpdate/EndUpdate pair. The changingOptions flag tells the license-gated handlers
 * whether a change came from UpdateVisuals or from the user, and they check a different ProFeature
 * in each case.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.Common;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;
using Devart.Common.IoC;
using Devart.CodeCompare;

namespace Devart.FileCompare
{
  /// <summary>
  /// Represents a control, which is used for modifying file compare options.
  /// </summary>
  public class FilePageControl : UserControl
  {
    /// <summary>
    /// Null until SetOptions runs. UpdateVisuals returns early while it is null, but the change
    /// handlers write into it directly, so SetOptions must come before any user edits.
    /// </summary>
    private FileCompareOptions fileOptsCopy;
    /// <summary>
    /// True only while UpdateVisuals is assigning control values. The outlining, structure and
    /// similar-lines handlers then check ProFeature.BLLicense instead of their own specific
    /// feature.
    /// </summary>
    private bool changingOptions;

    /// <summary>
    /// Initializes a new instance of the <see cref="FilePageControl"/> class.
    /// </summary>
    public FilePageControl()
    {
      InitializeComponent();
      // The combo items are added here, before any SetOptions call, so that UpdateVisuals has
      // items to select among when it assigns SelectedItem.
      CreateEOLComboBoxItems();

      CodeCompareProductInfo info = GlobalServices.ProductInfo as CodeCompareProductInfo;
      // For a trial license that has not expired, the four marker images beside the option
      // checkboxes are hidden. For any other license they keep the Visible = true set in
      // InitializeComponent.
      if (info.CurrentLicense.LicenseType == LicenseType.Trial && !info.CurrentLicense.IsExpired)
      {
        useOutliningImage.Visible = false;
        ignoreWhitespacesProLabel.Visible = false;
        ignoreLineBreaksProLabel.Visible = false;
        ignoreCommentsImage.Visible = false;
      }
    }

    /// <summary>
    /// Sets options of the file comparison process.
    /// </summary>
    /// <param name="fileCompareOptions"> The settings of the file comparison process, which will be set. </param>
    public void SetOptions(FileCompareOptions fileCompareOptions)
    {
      // Cloning means edits made on the page do not reach the caller's object until GetOptions
      // copies them back.
      fileOptsCopy = (FileCompareOptions)fileCompareOptions.Clone();
      UpdateVisuals();
    }

    /// <summary>
    /// Gets options of the file comparison process.
    /// </summary>
    /// <param name="fileCompareOptions"> The settings of the file comparison process, which will be received. </param>
    public void GetOptions(FileCompareOptions fileCompareOptions)
    {
      // The update is ended in finally, so a throwing assignment cannot leave the target stuck in
      // update mode.
      fileCompareOptions.BeginUpdate();
      try
      {
        fileCompareOptions.AssignTextCompareOptions(fileOptsCopy);
        fileCompareOptions.EnableStructureComparison = fileOptsCopy.EnableStructureComparison;
      }
      finally
      {
        fileCompareOptions.EndUpdate();
      }
    }

    /// <summary>
    /// Updates the visual representation of file compare options.
    /// </summary>
    public void UpdateVisuals()
    {
      if (fileOptsCopy == null)
        return;

      // Assigning Checked or SelectedItem raises the change handlers, and this flag tells them the
      // change is programmatic.
      changingOptions = true;

      try
      {
        scrollSynchronizationCheckBox.Checked = fileOptsCopy.EnableScrollSynchronization;

        ignoreCommentsCheckBox.Checked = fileOptsCopy.IgnoreComments;
        ignoreSpacesCheckBox.Checked = fileOptsCopy.IgnoreSpaces;
        ignoreNewLinesCheckBox.Checked = fileOptsCopy.IgnoreNewLines;
        ignoreCaseCheckBox.Checked = fileOptsCopy.IgnoreCase;

        bool enableStructureComparison = fileOptsCopy.EnableStructureComparison;
        bool findSimilarLines = fileOptsCopy.FindSimilarLines;
        bool useOutlining = fileOptsCopy.UseOutlining;
        bool smartCollapseAfterOpening = fileOptsCopy.SmartCollapseAfterOpening;

        SymbolComparisonType symbolComparison = fileOptsCopy.SymbolComparison;
        // Without the BL license, the pro options are shown as off and symbol comparison as All,
        // and the combo box is disabled. Handlers fire only for controls whose value actually
        // changes, and they write these forced values back into the clone.
        if (!GlobalServices.ServiceProvider.Resolve<ILicenseChecker>().CheckLicense(ProFeature.BLLicense))
        {
          enableStructureComparison = false;
          findSimilarLines = false;
          useOutlining = false;
          smartCollapseAfterOpening = false;
          symbolComparison = SymbolComparisonType.All;
          symbolComparisonComboBox.Enabled = false;
        }

        structureComparisonCheckBox.Checked = enableStructureComparison;
        // Chained assignment: the smart-collapse checkbox is enabled exactly when outlining is on.
        outliningCheckBox.Checked = smartCollapseOutliningCheckBox.Enabled = useOutlining;
        smartCollapseOutliningCheckBox.Checked = smartCollapseAfterOpening;
        symbolComparisonComboBox.SelectedItem = new EnumWrapper<SymbolComparisonType>(symbolComparison);
        findSimilarLinesCheckBox.Checked = findSimilarLines;
        // TrackBar.Value must lie between Minimum (1 here) and Maximum (the WinForms default of
        // 10, since the designer does not set it). A stored value outside that range throws
        // ArgumentOutOfRangeException.
        comparisonQualityTrackBar.Value = fileOptsCopy.ComparisonQuality;
      }
      finally
      {
        // Reset in finally so that later user clicks are license-checked against their specific
        // feature even if an assignment throws.
        changingOptions = false;
      }
    }

    private void CreateEOLComboBoxItems()
    {
      // The order of this array is the order the entries appear in the drop-down: Comments, All,
      // Meaningful.
      InitializeComboBoxLaternalItemsSource(symbolComparisonComboBox,
        new object[]
          {
            new EnumWrapper<SymbolComparisonType>(SymbolComparisonType.Comments),
            new EnumWrapper<SymbolComparisonType>(SymbolComparisonType.All),
            new EnumWrapper<SymbolComparisonType>(SymbolComparisonType.Meaningful)
          });
    }

    private void InitializeComboBoxLaternalItemsSource(ComboBox comboBox, object[] source)
    {
      comboBox.BeginUpdate();
      // Clearing first means repeated calls replace the items instead of appending duplicates.
      // BeginUpdate/EndUpdate suppress repainting while the list is rebuilt.
      comboBox.Items.Clear();
      foreach (object item in source)
        comboBox.Items.Add(item);
      comboBox.EndUpdate();
    }

    private void scrollSynchronization_CheckedChanged(object sender, EventArgs e)
    {
      fileOptsCopy.EnableScrollSynchronization = scrollSynchronizationCheckBox.Checked;
    }

    private void eolComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      EnumWrapper<SymbolComparisonType> selection = symbolComparisonComboBox.SelectedItem as EnumWrapper<SymbolComparisonType>;
      // SelectedItem is null when nothing is selected, and the clone is then left unchanged.
      if (selection != null)
        fileOptsCopy.SymbolComparison = selection.Value;
    }

    private void chkIgnoreCase_CheckedChanged(object sender, EventArgs e)
    {
      fileOptsCopy.IgnoreCase = ignoreCaseCheckBox.Checked;
    }

    private void smartCollapseOutliningCheckBox_CheckedChanged(object sender, EventArgs e)
    {
      fileOptsCopy.SmartCollapseAfterOpening = smartCollapseOutliningCheckBox.Checked;
    }

    private void outliningCheckBox_CheckedChanged(object sender, EventArgs e)
    {
      // A user click checks ProFeature.Outlining, while a programmatic change checks BLLicense. If
      // the check fails, the box is unchecked, which re-enters this handler with Checked false;
      // that call skips the check and stores false.
      ProFeature feature = ProFeature.BLLicense;
      if (!changingOptions)
        feature = ProFeature.Outlining;
      ILicenseChecker licenseChecker = GlobalServices.ServiceProvider.Resolve<ILicenseChecker>();
      if (outliningCheckBox.Checked && !licenseChecker.CheckLicense(feature))
        outliningCheckBox.Checked = false;
      // The clone and the smart-collapse checkbox's Enabled state both follow the final checked
      // state, after any license rollback.
      fileOptsCopy.UseOutlining = smartCollapseOutliningCheckBox.Enabled = outliningCheckBox.Checked;
    }

    private void chkInconsistentWS_CheckedChanged(object sender, EventArgs e)
    {
      fileOptsCopy.IgnoreSpaces = ignoreSpacesCheckBox.Checked;
    }

    private void chkValidation_CheckedChanged(object sender, EventArgs e)
    {
      fileOptsCopy.IgnoreComments = ignoreCommentsCheckBox.Checked;
    }

    private void chkIgnoreLB_CheckedChanged(object sender, EventArgs e)
    {
      fileOptsCopy.IgnoreNewLines = ignoreNewLinesCheckBox.Checked;
    }

    private void chkEnableFileStructureComparison_CheckedChanged(object sender, EventArgs e)
    {
      // Same gating as the outlining handler: a failed check unchecks the box, and the re-entrant
      // call stores false in the clone.
      ProFeature feature = ProFeature.BLLicense;
      if (!changingOptions)
        feature = ProFeature.StructureComparison;
      ILicenseChecker licenseChecker = GlobalServices.ServiceProvider.Resolve<ILicenseChecker>();
      if (structureComparisonCheckBox.Checked && !licenseChecker.CheckLicense(feature))
        structureComparisonCheckBox.Checked = false;
      fileOptsCopy.EnableStructureComparison = structureComparisonCheckBox.Checked;
    }

    private void findSimilarLinesCheckBox_CheckedChanged(object sender, EventArgs e)
    {
      // Same gating pattern, using ProFeature.FindSimilarLines for user clicks.
      ProFeature feature = ProFeature.BLLicense;
      if (!changingOptions)
        feature = ProFeature.FindSimilarLines;
      ILicenseChecker licenseChecker = GlobalServices.ServiceProvider.Resolve<ILicenseChecker>();
      if (findSimilarLinesCheckBox.Checked && !licenseChecker.CheckLicense(feature))
        findSimilarLinesCheckBox.Checked = false;
      fileOptsCopy.FindSimilarLines = findSimilarLinesCheckBox.Checked;
    }

    private void comparisonQualityTrackBar_ValueChanged(object sender, EventArgs e)
    {
      // Stores the track bar's value as is; the control keeps it within Minimum 1 and its Maximum.
      fileOptsCopy.ComparisonQuality = comparisonQualityTrackBar.Value;
    }

    #region Cleanup

    /// <summary>
    /// Releases all resources used by this <see cref="Control"/>.
    /// </summary>
    /// <param name="disposing"> <b>true</b> to release both managed and unmanaged resources; <b>false</b> to release only unmanaged resources. </param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion

    #region Designer Generated Code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilePageControl));
      this.smartCollapseOutliningCheckBox = new System.Windows.Forms.CheckBox();
      this.outliningCheckBox = new System.Windows.Forms.CheckBox();
      this.scrollSynchronizationCheckBox = new System.Windows.Forms.CheckBox();
      this.ignoreSpacesCheckBox = new System.Windows.Forms.CheckBox();
      this.ignoreCommentsCheckBox = new System.Windows.Forms.CheckBox();
      this.ignoreNewLinesCheckBox = new System.Windows.Forms.CheckBox();
      this.structureComparisonCheckBox = new System.Windows.Forms.CheckBox();
      this.findSimilarLinesCheckBox = new System.Windows.Forms.CheckBox();
      this.comparisonOptionsLabel = new System.Windows.Forms.Label();
      this.symbolComparisonComboBox = new System.Windows.Forms.ComboBox();
      this.comparisonQualityLabel = new System.Windows.Forms.Label();
      this.comparisonQualityTrackBar = new System.Windows.Forms.TrackBar();
      this.comparisonQualityLabel2 = new System.Windows.Forms.Label();
      this.ignoreCaseCheckBox = new System.Windows.Forms.CheckBox();
      this.wordWrappingHintLabel = new System.Windows.Forms.Label();
      this.useOutliningImage = new System.Windows.Forms.PictureBox();
      this.ignoreWhitespacesProLabel = new System.Windows.Forms.PictureBox();
      this.ignoreLineBreaksProLabel = new System.Windows.Forms.PictureBox();
      this.ignoreCommentsImage = new System.Windows.Forms.PictureBox();
      this.panel1 = new System.Windows.Forms.Panel();
      this.panel2 = new System.Windows.Forms.Panel();
      this.panel3 = new System.Windows.Forms.Panel();
      ((System.ComponentModel.ISupportInitialize)(this.comparisonQualityTrackBar)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.useOutliningImage)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ignoreWhitespacesProLabel)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ignoreLineBreaksProLabel)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ignoreCommentsImage)).BeginInit();
      this.panel1.SuspendLayout();
      this.panel2.SuspendLayout();
      this.panel3.SuspendLayout();
      this.SuspendLayout();
      // 
      // smartCollapseOutliningCheckBox
      // 
      this.smartCollapseOutliningCheckBox.AutoSize = true;
      this.smartCollapseOutliningCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.smartCollapseOutliningCheckBox.Location = new System.Drawing.Point(172, 100);
      this.smartCollapseOutliningCheckBox.Name = "smartCollapseOutliningCheckBox";
      this.smartCollapseOutliningCheckBox.Size = new System.Drawing.Size(267, 18);
      this.smartCollapseOutliningCheckBox.TabIndex = 16;
      this.smartCollapseOutliningCheckBox.Text = "Expand all mismatches on data load";
      this.smartCollapseOutliningCheckBox.TextAlign = System.Drawing.ContentAlignment.TopLeft;
      this.smartCollapseOutliningCheckBox.UseVisualStyleBackColor = true;
      this.smartCollapseOutliningCheckBox.CheckedChanged += new System.EventHandler(this.smartCollapseOutliningCheckBox_CheckedChanged);
      // 
      // outliningCheckBox
      // 
      this.outliningCheckBox.AutoSize = true;
      this.outliningCheckBox.Dock = System.Windows.Forms.DockStyle.Left;
      this.outliningCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.outliningCheckBox.Location = new System.Drawing.Point(0, 0);
      this.outliningCheckBox.Margin = new System.Windows.Forms.Padding(0);
      this.outliningCheckBox.Name = "outliningCheckBox";
      this.outliningCheckBox.Size = new System.Drawing.Size(107, 17);
      this.outliningCheckBox.TabIndex = 15;
      this.outliningCheckBox.Text = "Use outlining";
      this.outliningCheckBox.UseVisualStyleBackColor = true;
      this.outliningCheckBox.CheckedChanged += new System.EventHandler(this.outliningCheckBox_CheckedChanged);
      // 
      // scrollSynchronizationCheckBox
      // 
      this.scrollSynchronizationCheckBox.AutoSize = true;
      this.scrollSynchronizationCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.scrollSynchronizationCheckBox.Location = new System.Drawing.Point(156, 123);
      this.scrollSynchronizationCheckBox.Name = "scrollSynchronizationCheckBox";
      this.scrollSynchronizationCheckBox.Size = new System.Drawing.Size(169, 18);
      this.scrollSynchronizationCheckBox.TabIndex = 17;
      this.scrollSynchronizationCheckBox.Text = "Synchronize scroll positions";
      this.scrollSynchronizationCheckBox.UseVisualStyleBackColor = true;
      this.scrollSynchronizationCheckBox.CheckedChanged += new System.EventHandler(this.scrollSynchronization_CheckedChanged);
      // 
      // ignoreSpacesCheckBox
      // 
      this.ignoreSpacesCheckBox.AutoSize = true;
      this.ignoreSpacesCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.ignoreSpacesCheckBox.Location = new System.Drawing.Point(3, 6);
      this.ignoreSpacesCheckBox.Name = "ignoreSpacesCheckBox";
      this.ignoreSpacesCheckBox.Size = new System.Drawing.Size(126, 18);
      this.ignoreSpacesCheckBox.TabIndex = 0;
      this.ignoreSpacesCheckBox.Text = "Ignore white spaces";
      this.ignoreSpacesCheckBox.UseVisualStyleBackColor = true;
      this.ignoreSpacesCheckBox.CheckedChanged += new System.EventHandler(this.chkInconsistentWS_CheckedChanged);
      // 
      // ignoreCommentsCheckBox
      // 
      this.ignoreCommentsCheckBox.AutoSize = true;
      this.ignoreCommentsCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.ignoreCommentsCheckBox.Location = new System.Drawing.Point(3, 29);
      this.ignoreCommentsCheckBox.Name = "ignoreCommentsCheckBox";
      this.ignoreCommentsCheckBox.Size = new System.Drawing.Size(115, 18);
      this.ignoreCommentsCheckBox.TabIndex = 1;
      this.ignoreCommentsCheckBox.Text = "Ignore comments";
      this.ignoreCommentsCheckBox.UseVisualStyleBackColor = true;
      this.ignoreCommentsCheckBox.CheckedChanged += new System.EventHandler(this.chkValidation_CheckedChanged);
      // 
      // ignoreNewLinesCheckBox
      // 
      this.ignoreNewLinesCheckBox.AutoSize = true;
      this.ignoreNewLinesCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.ignoreNewLinesCheckBox.Location = new System.Drawing.Point(3, 52);
      this.ignoreNewLinesCheckBox.Name = "ignoreNewLinesCheckBox";
      this.ignoreNewLinesCheckBox.Size = new System.Drawing.Size(118, 18);
      this.ignoreNewLinesCheckBox.TabIndex = 2;
      this.ignoreNewLinesCheckBox.Text = "Ignore line breaks";
      this.ignoreNewLinesCheckBox.UseVisualStyleBackColor = true;
      this.ignoreNewLinesCheckBox.CheckedChanged += new System.EventHandler(this.chkIgnoreLB_CheckedChanged);
      // 
      // structureComparisonCheckBox
      // 
      this.structureComparisonCheckBox.AutoSize = true;
      this.structureComparisonCheckBox.Dock = System.Windows.Forms.DockStyle.Left;
      this.structureComparisonCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.structureComparisonCheckBox.Location = new System.Drawing.Point(0, 0);
      this.structureComparisonCheckBox.Margin = new System.Windows.Forms.Padding(0);
      this.structureComparisonCheckBox.Name = "structureComparisonCheckBox";
      this.structureComparisonCheckBox.Size = new System.Drawing.Size(196, 17);
      this.structureComparisonCheckBox.TabIndex = 13;
      this.structureComparisonCheckBox.Text = "Enable structure check";
      this.structureComparisonCheckBox.UseVisualStyleBackColor = true;
      this.structureComparisonCheckBox.CheckedChanged += new System.EventHandler(this.chkEnableFileStructureComparison_CheckedChanged);
      // 
      // findSimilarLinesCheckBox
      // 
      this.findSimilarLinesCheckBox.AutoSize = true;
      this.findSimilarLinesCheckBox.Dock = System.Windows.Forms.DockStyle.Left;
      this.findSimilarLinesCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.findSimilarLinesCheckBox.Location = new System.Drawing.Point(0, 0);
      this.findSimilarLinesCheckBox.Margin = new System.Windows.Forms.Padding(0);
      this.findSimilarLinesCheckBox.Name = "findSimilarLinesCheckBox";
      this.findSimilarLinesCheckBox.Size = new System.Drawing.Size(123, 17);
      this.findSimilarLinesCheckBox.TabIndex = 10;
      this.findSimilarLinesCheckBox.Text = "Find similar lines";
      this.findSimilarLinesCheckBox.UseVisualStyleBackColor = true;
      this.findSimilarLinesCheckBox.CheckedChanged += new System.EventHandler(this.findSimilarLinesCheckBox_CheckedChanged);
      // 
      // comparisonOptionsLabel
      // 
      this.comparisonOptionsLabel.AutoSize = true;
      this.comparisonOptionsLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.comparisonOptionsLabel.Location = new System.Drawing.Point(156, 5);
      this.comparisonOptionsLabel.Name = "comparisonOptionsLabel";
      this.comparisonOptionsLabel.Size = new System.Drawing.Size(94, 13);
      this.comparisonOptionsLabel.TabIndex = 7;
      this.comparisonOptionsLabel.Text = "Symbol comparison:";
      // 
      // symbolComparisonComboBox
      // 
      this.symbolComparisonComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.symbolComparisonComboBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.symbolComparisonComboBox.FormattingEnabled = true;
      this.symbolComparisonComboBox.Location = new System.Drawing.Point(253, 2);
      this.symbolComparisonComboBox.Name = "symbolComparisonComboBox";
      this.symbolComparisonComboBox.Size = new System.Drawing.Size(117, 21);
      this.symbolComparisonComboBox.TabIndex = 8;
      this.symbolComparisonComboBox.SelectedIndexChanged += new System.EventHandler(this.eolComboBox_SelectedIndexChanged);
      // 
      // comparisonQualityLabel
      // 
      this.comparisonQualityLabel.AutoSize = true;
      this.comparisonQualityLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.comparisonQualityLabel.Location = new System.Drawing.Point(3, 151);
      this.comparisonQualityLabel.Name = "comparisonQualityLabel";
      this.comparisonQualityLabel.Size = new System.Drawing.Size(37, 13);
      this.comparisonQualityLabel.TabIndex = 4;
      this.comparisonQualityLabel.Text = "Faster";
      // 
      // comparisonQualityTrackBar
      // 
      this.comparisonQualityTrackBar.AutoSize = false;
      this.comparisonQualityTrackBar.LargeChange = 1;
      this.comparisonQualityTrackBar.Location = new System.Drawing.Point(3, 117);
      this.comparisonQualityTrackBar.Minimum = 1;
      this.comparisonQualityTrackBar.Name = "comparisonQualityTrackBar";
      this.comparisonQualityTrackBar.Size = new System.Drawing.Size(137, 31);
      this.comparisonQualityTrackBar.TabIndex = 5;
      this.comparisonQualityTrackBar.Value = 1;
      this.comparisonQualityTrackBar.ValueChanged += new System.EventHandler(this.comparisonQualityTrackBar_ValueChanged);
      // 
      // comparisonQualityLabel2
      // 
      this.comparisonQualityLabel2.AutoSize = true;
      this.comparisonQualityLabel2.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.comparisonQualityLabel2.Location = new System.Drawing.Point(104, 151);
      this.comparisonQualityLabel2.Name = "comparisonQualityLabel2";
      this.comparisonQualityLabel2.Size = new System.Drawing.Size(41, 13);
      this.comparisonQualityLabel2.TabIndex = 6;
      this.comparisonQualityLabel2.Text = "Better";
      // 
      // ignoreCaseCheckBox
      // 
      this.ignoreCaseCheckBox.AutoSize = true;
      this.ignoreCaseCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.ignoreCaseCheckBox.Location = new System.Drawing.Point(3, 76);
      this.ignoreCaseCheckBox.Name = "ignoreCaseCheckBox";
      this.ignoreCaseCheckBox.Size = new System.Drawing.Size(89, 18);
      this.ignoreCaseCheckBox.TabIndex = 3;
      this.ignoreCaseCheckBox.Text = "Ignore case";
      this.ignoreCaseCheckBox.UseVisualStyleBackColor = true;
      this.ignoreCaseCheckBox.CheckedChanged += new System.EventHandler(this.chkIgnoreCase_CheckedChanged);
      // 
      // wordWrappingHintLabel
      // 
      this.wordWrappingHintLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
      this.wordWrappingHintLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.wordWrappingHintLabel.Location = new System.Drawing.Point(3, 258);
      this.wordWrappingHintLabel.Name = "wordWrappingHintLabel";
      this.wordWrappingHintLabel.Size = new System.Drawing.Size(429, 36);
      this.wordWrappingHintLabel.TabIndex = 15;
      this.wordWrappingHintLabel.Text = "The <Expand all mismatches on data load> option is applied to the active tabs duri" +
          "ng comparison and replacement, and when you switch to other tabs.";
      // 
      // useOutliningImage
      // 
      this.useOutliningImage.Image = ((System.Drawing.Image)(resources.GetObject("useOutliningImage.Image")));
      this.useOutliningImage.Location = new System.Drawing.Point(379, 4);
      this.useOutliningImage.Name = "useOutliningImage";
      this.useOutliningImage.Size = new System.Drawing.Size(16, 16);
      this.useOutliningImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
      this.useOutliningImage.TabIndex = 16;
      this.useOutliningImage.TabStop = false;
      this.useOutliningImage.Visible = true;
      // 
      // ignoreWhitespacesProLabel
      // 
      this.ignoreWhitespacesProLabel.Dock = System.Windows.Forms.DockStyle.Left;
      this.ignoreWhitespacesProLabel.Image = ((System.Drawing.Image)(resources.GetObject("ignoreWhitespacesProLabel.Image")));
      this.ignoreWhitespacesProLabel.Location = new System.Drawing.Point(123, 0);
      this.ignoreWhitespacesProLabel.Margin = new System.Windows.Forms.Padding(0);
      this.ignoreWhitespacesProLabel.Name = "ignoreWhitespacesProLabel";
      this.ignoreWhitespacesProLabel.Size = new System.Drawing.Size(16, 17);
      this.ignoreWhitespacesProLabel.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
      this.ignoreWhitespacesProLabel.TabIndex = 17;
      this.ignoreWhitespacesProLabel.TabStop = false;
      this.ignoreWhitespacesProLabel.Visible = true;
      // 
      // ignoreLineBreaksProLabel
      // 
      this.ignoreLineBreaksProLabel.Dock = System.Windows.Forms.DockStyle.Left;
      this.ignoreLineBreaksProLabel.Image = ((System.Drawing.Image)(resources.GetObject("ignoreLineBreaksProLabel.Image")));
      this.ignoreLineBreaksProLabel.Location = new System.Drawing.Point(196, 0);
      this.ignoreLineBreaksProLabel.Margin = new System.Windows.Forms.Padding(0);
      this.ignoreLineBreaksProLabel.Name = "ignoreLineBreaksProLabel";
      this.ignoreLineBreaksProLabel.Size = new System.Drawing.Size(16, 17);
      this.ignoreLineBreaksProLabel.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
      this.ignoreLineBreaksProLabel.TabIndex = 18;
      this.ignoreLineBreaksProLabel.TabStop = false;
      this.ignoreLineBreaksProLabel.Visible = true;
      // 
      // ignoreCommentsImage
      // 
      this.ignoreCommentsImage.Dock = System.Windows.Forms.DockStyle.Left;
      this.ignoreCommentsImage.Image = ((System.Drawing.Image)(resources.GetObject("ignoreCommentsImage.Image")));
      this.ignoreCommentsImage.Location = new System.Drawing.Point(107, 0);
      this.ignoreCommentsImage.Margin = new System.Windows.Forms.Padding(0);
      this.ignoreCommentsImage.Name = "ignoreCommentsImage";
      this.ignoreCommentsImage.Size = new System.Drawing.Size(16, 17);
      this.ignoreCommentsImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
      this.ignoreCommentsImage.TabIndex = 19;
      this.ignoreCommentsImage.TabStop = false;
      this.ignoreCommentsImage.Visible = true;
      // 
      // panel1
      // 
      this.panel1.AutoSize = true;
      this.panel1.Controls.Add(this.ignoreWhitespacesProLabel);
      this.panel1.Controls.Add(this.findSimilarLinesCheckBox);
      this.panel1.Location = new System.Drawing.Point(156, 29);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(156, 17);
      this.panel1.TabIndex = 9;
      // 
      // panel2
      // 
      this.panel2.AutoSize = true;
      this.panel2.Controls.Add(this.ignoreLineBreaksProLabel);
      this.panel2.Controls.Add(this.structureComparisonCheckBox);
      this.panel2.Location = new System.Drawing.Point(156, 52);
      this.panel2.Name = "panel2";
      this.panel2.Size = new System.Drawing.Size(225, 17);
      this.panel2.TabIndex = 12;
      // 
      // panel3
      // 
      this.panel3.AutoSize = true;
      this.panel3.Controls.Add(this.ignoreCommentsImage);
      this.panel3.Controls.Add(this.outliningCheckBox);
      this.panel3.Location = new System.Drawing.Point(156, 76);
      this.panel3.Name = "panel3";
      this.panel3.Size = new System.Drawing.Size(140, 17);
      this.panel3.TabIndex = 14;
      // 
      // FilePageControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.panel3);
      this.Controls.Add(this.panel2);
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.useOutliningImage);
      this.Controls.Add(this.ignoreSpacesCheckBox);
      this.Controls.Add(this.ignoreCommentsCheckBox);
      this.Controls.Add(this.ignoreNewLinesCheckBox);
      this.Controls.Add(this.ignoreCaseCheckBox);
      this.Controls.Add(this.comparisonQualityLabel);
      this.Controls.Add(this.comparisonQualityTrackBar);
      this.Controls.Add(this.comparisonQualityLabel2);
      this.Controls.Add(this.comparisonOptionsLabel);
      this.Controls.Add(this.symbolComparisonComboBox);
      this.Controls.Add(this.scrollSynchronizationCheckBox);
      this.Controls.Add(this.smartCollapseOutliningCheckBox);
      this.Controls.Add(this.wordWrappingHintLabel);
      this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.Name = "FilePageControl";
      this.Size = new System.Drawing.Size(439, 294);
      ((System.ComponentModel.ISupportInitialize)(this.comparisonQualityTrackBar)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.useOutliningImage)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ignoreWhitespacesProLabel)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ignoreLineBreaksProLabel)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ignoreCommentsImage)).EndInit();
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      this.panel2.ResumeLayout(false);
      this.panel2.PerformLayout();
      this.panel3.ResumeLayout(false);
      this.panel3.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    private IContainer components;
    private CheckBox smartCollapseOutliningCheckBox;
    private CheckBox outliningCheckBox;
    private CheckBox scrollSynchronizationCheckBox;
    private CheckBox ignoreSpacesCheckBox;
    private CheckBox ignoreCommentsCheckBox;
    private CheckBox ignoreNewLinesCheckBox;
    private CheckBox structureComparisonCheckBox;
    private CheckBox findSimilarLinesCheckBox;
    private Label comparisonOptionsLabel;
    private ComboBox symbolComparisonComboBox;
    private Label comparisonQualityLabel;
    private TrackBar comparisonQualityTrackBar;
    private Label comparisonQualityLabel2;
    private CheckBox ignoreCaseCheckBox;
    private Label wordWrappingHintLabel;
    private PictureBox useOutliningImage;
    private PictureBox ignoreWhitespacesProLabel;
    private PictureBox ignoreLineBreaksProLabel;
    private PictureBox ignoreCommentsImage;
    private Panel panel1;
    private Panel panel2;
    private Panel panel3;
  }
}
