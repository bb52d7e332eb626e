/*
 * Shows folder-comparison content options as one check box, two radio buttons and three rule check
 * boxes, and writes each change into a cloned options object. SetOptions loads the clone and fills
 * the controls, and GetOptions copies the comparison settings back. Each control's CheckedChanged
 * handler writes its own option straight away. The radio handlers also switch the three rule check
 * boxes on or off.
 */
#region Using Directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Shell.Utils;
using Devart.Common;
using Devart.Shell.Compare;
#endregion

namespace Devart.FolderCompare
{
  /// <summary>
  /// A settings page for content comparison. It edits a private clone, and changes reach the caller
  /// only through GetOptions.
  /// </summary>
  public class FolderComparisonPageControl : UserControl
  {
    #region Private fields

    /// <summary>
    /// Null until SetOptions runs; UpdateVisuals and the check box handlers dereference it, so
    /// SetOptions must be called first.
    /// </summary>
    private FolderCompareOptions options;
    private IContainer components = null;
    private CheckBox cbContentOptionModificationDate;
    private RadioButton rbContentOptionBinary;
    private RadioButton rbContentOptionRulesBased;
    private CheckBox cbContentIgnoreLineBreaks;
    private CheckBox cbContentIgnoreCase;
    private CheckBox cbContentIgnoreSpaces;
    #endregion

    #region Constructor

    public FolderComparisonPageControl()
    {
      InitializeComponent();
    }
    #endregion
    
    #region Protected and public methods

    /// <summary>
    /// A null argument throws at Clone; a second call replaces the clone and drops any edits not
    /// yet read back.
    /// </summary>
    public void SetOptions(FolderCompareOptions folderCompareOptions)
    {
      // Working on a clone leaves the caller's options untouched until GetOptions is called.
      options = (FolderCompareOptions)folderCompareOptions.Clone();
      UpdateVisuals();
    }

    public void GetOptions(FolderCompareOptions folderCompareOptions)
    {
      // Only the comparison group goes back; filter and display options on the target are left as
      // they were.
      folderCompareOptions.AssignComparisonOptions(options);
    }

    public void UpdateVisuals()
    {
      cbContentOptionModificationDate.Checked = options.CompareContentIfSizesAndDatesEqual;
      // Setting Checked fires the radio handlers. They write back the same mode and enable or
      // disable the three rule checkboxes to match.
      rbContentOptionBinary.Checked = (options.CompareContentMode == CompareContentMode.Binary);
      rbContentOptionRulesBased.Checked = (options.CompareContentMode == CompareContentMode.RulesBased);
      // Rule values load even when binary mode has disabled their boxes, so switching to
      // rules-based shows the stored choices.
      cbContentIgnoreCase.Checked = options.CompareContentRulesBasedIgnoreCase;
      cbContentIgnoreSpaces.Checked = options.CompareContentRulesBasedIgnoreSpaces;
      cbContentIgnoreLineBreaks.Checked = options.CompareContentRulesBasedIgnoreLineBreaks;
    }
    #endregion

    #region Protected methods

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    #endregion
        
    #region Event handlers    
    private void cbContentIgnoreLineBreaks_CheckedChanged(object sender, EventArgs e)
    {
      // Writes whatever the Enabled state, so a Checked change in binary mode still reaches the
      // clone.
      options.CompareContentRulesBasedIgnoreLineBreaks = cbContentIgnoreLineBreaks.Checked;
    }

    #endregion
        
    #region Component Designer generated code
    /// <summary>
    /// No Checked value is set here, so none of the handlers wired below fire during construction,
    /// before options exists.
    /// </summary>
    private void InitializeComponent()
    {
      this.cbContentOptionModificationDate = new System.Windows.Forms.CheckBox();
      this.rbContentOptionBinary = new System.Windows.Forms.RadioButton();
      this.rbContentOptionRulesBased = new System.Windows.Forms.RadioButton();
      this.cbContentIgnoreCase = new System.Windows.Forms.CheckBox();
      this.cbContentIgnoreSpaces = new System.Windows.Forms.CheckBox();
      this.cbContentIgnoreLineBreaks = new System.Windows.Forms.CheckBox();
      this.SuspendLayout();
      // 
      // cbContentOptionModificationDate
      // 
      this.cbContentOptionModificationDate.AutoSize = true;
      this.cbContentOptionModificationDate.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.cbContentOptionModificationDate.Location = new System.Drawing.Point(3, 3);
      this.cbContentOptionModificationDate.Name = "cbContentOptionModificationDate";
      this.cbContentOptionModificationDate.Size = new System.Drawing.Size(273, 18);
      this.cbContentOptionModificationDate.TabIndex = 0;
      this.cbContentOptionModificationDate.Text = "Compare content even when size and modified date are the same";
      this.cbContentOptionModificationDate.UseVisualStyleBackColor = true;
      this.cbContentOptionModificationDate.CheckedChanged += new System.EventHandler((object sender, EventArgs e) =>  {
        options.CompareContentIfSizesAndDatesEqual = cbContentOptionModificationDate.Checked;;
      });
      // 
      // rbContentOptionBinary
      // 
      this.rbContentOptionBinary.AutoSize = true;
      this.rbContentOptionBinary.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.rbContentOptionBinary.Location = new System.Drawing.Point(3, 27);
      this.rbContentOptionBinary.Name = "rbContentOptionBinary";
      this.rbContentOptionBinary.Size = new System.Drawing.Size(118, 18);
      this.rbContentOptionBinary.TabIndex = 1;
      this.rbContentOptionBinary.TabStop = true;
      this.rbContentOptionBinary.Text = "Compare binary";
      this.rbContentOptionBinary.UseVisualStyleBackColor = true;
      this.rbContentOptionBinary.CheckedChanged += new System.EventHandler((object sender, EventArgs e) =>  {
        if (rbContentOptionBinary.Checked) {
          options.CompareContentMode = CompareContentMode.Binary;
        }
        cbContentIgnoreCase.Enabled = false;
        cbContentIgnoreSpaces.Enabled = false;
        cbContentIgnoreLineBreaks.Enabled = false;
      });
      // 
      // rbContentOptionRulesBased
      // 
      this.rbContentOptionRulesBased.AutoSize = true;
      this.rbContentOptionRulesBased.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.rbContentOptionRulesBased.Location = new System.Drawing.Point(3, 50);
      this.rbContentOptionRulesBased.Name = "rbContentOptionRulesBased";
      this.rbContentOptionRulesBased.Size = new System.Drawing.Size(151, 18);
      this.rbContentOptionRulesBased.TabIndex = 2;
      this.rbContentOptionRulesBased.TabStop = true;
      this.rbContentOptionRulesBased.Text = "Compare strings based on rules:";
      this.rbContentOptionRulesBased.UseVisualStyleBackColor = true;
      this.rbContentOptionRulesBased.CheckedChanged += new System.EventHandler((object sender, EventArgs e) =>  {
        if (rbContentOptionRulesBased.Checked) {
          options.CompareContentMode = CompareContentMode.RulesBased;
        }
        cbContentIgnoreCase.Enabled = true;
        cbContentIgnoreSpaces.Enabled = true;
        cbContentIgnoreLineBreaks.Enabled = true;
      });
      // 
      // cbContentIgnoreCase
      // 
      this.cbContentIgnoreCase.AutoSize = true;
      this.cbContentIgnoreCase.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.cbContentIgnoreCase.Location = new System.Drawing.Point(19, 96);
      this.cbContentIgnoreCase.Name = "cbContentIgnoreCase";
      this.cbContentIgnoreCase.Size = new System.Drawing.Size(126, 18);
      this.cbContentIgnoreCase.TabIndex = 4;
      this.cbContentIgnoreCase.Text = "Ignore character case";
      this.cbContentIgnoreCase.UseVisualStyleBackColor = true;
      this.cbContentIgnoreCase.CheckedChanged += new System.EventHandler((object sender, EventArgs e) =>  {
        options.CompareContentRulesBasedIgnoreCase = cbContentIgnoreCase.Checked; ;
      });
      // 
      // cbContentIgnoreSpaces
      // 
      this.cbContentIgnoreSpaces.AutoSize = true;
      this.cbContentIgnoreSpaces.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.cbContentIgnoreSpaces.Location = new System.Drawing.Point(19, 73);
      this.cbContentIgnoreSpaces.Name = "cbContentIgnoreSpaces";
      this.cbContentIgnoreSpaces.Size = new System.Drawing.Size(89, 18);
      this.cbContentIgnoreSpaces.TabIndex = 3;
      this.cbContentIgnoreSpaces.Text = "Ignore spaces";
      this.cbContentIgnoreSpaces.UseVisualStyleBackColor = true;
      this.cbContentIgnoreSpaces.CheckedChanged += new System.EventHandler((object sender, EventArgs e) =>  {
        options.CompareContentRulesBasedIgnoreSpaces = cbContentIgnoreSpaces.Checked; ;
      });
      // 
      // cbContentIgnoreLineBreaks
      // 
      this.cbContentIgnoreLineBreaks.AutoSize = true;
      this.cbContentIgnoreLineBreaks.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.cbContentIgnoreLineBreaks.Location = new System.Drawing.Point(19, 119);
      this.cbContentIgnoreLineBreaks.Name = "cbContentIgnoreLineBreaks";
      this.cbContentIgnoreLineBreaks.Size = new System.Drawing.Size(118, 18);
      this.cbContentIgnoreLineBreaks.TabIndex = 5;
      this.cbContentIgnoreLineBreaks.Text = "Ignore line breaks";
      this.cbContentIgnoreLineBreaks.UseVisualStyleBackColor = true;
      this.cbContentIgnoreLineBreaks.CheckedChanged += new System.EventHandler(this.cbContentIgnoreLineBreaks_CheckedChanged);
      // 
      // FolderComparisonPageControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.cbContentOptionModificationDate);
      this.Controls.Add(this.rbContentOptionBinary);
      this.Controls.Add(this.rbContentOptionRulesBased);
      this.Controls.Add(this.cbContentIgnoreSpaces);
      this.Controls.Add(this.cbContentIgnoreCase);
      this.Controls.Add(this.cbContentIgnoreLineBreaks);
      this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.Name = "FolderComparisonPageControl";
      this.Size = new System.Drawing.Size(443, 290);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
  }
}
