/*
 * An options page that maps two checkboxes and two size drop-downs onto four values of a
 * StudioOptionGroup. Both drop-downs show one shared list of labels. Each selected index becomes a
 * byte limit through a parallel array: by reverse lookup when loading and by direct index when
 * applying. The selection handlers keep the advanced-features limit no larger than the syntax
 * highlight limit. SetEnableStates disables controls whose governing checkbox is cleared.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Shell.Utils;

namespace Devart.CodeCompare.Studio
{
	public class TextEditorOptionsPageAdvanced : ShellOptionsPageBase
	{
		private const int oneKb = 1024;
		private const int oneMb = 1024 * 1024;

		/// <summary>
		/// Parallel to numberFileSize: the label at index i names the limit stored at the same
		/// index, so both arrays must keep the same length and order.
		/// </summary>
		private readonly string[] textFileSize = new string[] {
			"512 Kb",
			"1 Mb",
			"5 Mb",
			"10 Mb",
			"50 Mb",
			"No limit"};

		/// <summary>
		/// Limits in bytes, ascending, so a lower index means a smaller limit; "No limit" is stored
		/// as int.MaxValue.
		/// </summary>
		private readonly int[] numberFileSize = new int[] {
				512 * oneKb,
				1 * oneMb,
				5 * oneMb,
				10 * oneMb,
				50 * oneMb,
				int.MaxValue};

		private IContainer components;
		private CheckBox chkEnableSyntaxHighlight;
		private Label lbSyntaxHighlightMaxSize;
		private ComboBox cbSyntaxHighlightMaxSize;
		private CheckBox chkEnableAdvancedTextEditorFeatures;
		private ComboBox cbAdvancedTextEditorFeatureMaxSize;
		private Label lbAdvancedTextEditorFeatureMaxSize;
		private Label lbEditorPerformance;
		private Devart.Shell.Controls.LineControl lbEditorPerformanceLine;

		public TextEditorOptionsPageAdvanced(string optionsGroupId)
			: base(optionsGroupId)
		{
			InitializeComponent();

			// Items must exist before LoadToOptionsControl sets SelectedIndex, since the index
			// addresses this list.
			this.cbSyntaxHighlightMaxSize.Items.AddRange(this.textFileSize);
			this.cbAdvancedTextEditorFeatureMaxSize.Items.AddRange(this.textFileSize);
		}

		public override string DocumentationUrl
		{
			get
			{
				return OnlineDocumentationHelper.TextEditorOptionsUrl;
			}
		}

		public override void ApplyChanges()
		{
			if (this.OptionGroup is StudioOptionGroup)
			{
				this.OptionGroup.SetValue("EnableSyntaxHighlight", this.chkEnableSyntaxHighlight.Checked);
				this.OptionGroup.SetValue("SyntaxHighlightFileSize", this.numberFileSize[this.cbSyntaxHighlightMaxSize.SelectedIndex]);
				this.OptionGroup.SetValue("EnableAdvancedTextEditorFeatures", this.chkEnableAdvancedTextEditorFeatures.Checked);
				this.OptionGroup.SetValue("AdvancedTextEditorFeatureMaxSize", this.numberFileSize[this.cbAdvancedTextEditorFeatureMaxSize.SelectedIndex]);
			}
			base.ApplyChanges();
		}

		protected sealed override void LoadToOptionsControl(Shell.IOptionGroup optionGroup)
		{
			if (optionGroup is StudioOptionGroup)
			{
				this.chkEnableSyntaxHighlight.Checked = (bool)optionGroup.GetValue("EnableSyntaxHighlight");
				// The lookup needs an exact match, e.g. a stored 5242880 parses to 5 * 1024 * 1024
				// and selects index 2, "5 Mb"; setting the index also fires the clamping handlers
				// below.
				this.cbSyntaxHighlightMaxSize.SelectedIndex = Array.IndexOf(this.numberFileSize, this.ParseIntOption(optionGroup, "SyntaxHighlightFileSize"));
				this.chkEnableAdvancedTextEditorFeatures.Checked = (bool)optionGroup.GetValue("EnableAdvancedTextEditorFeatures");
				this.cbAdvancedTextEditorFeatureMaxSize.SelectedIndex = Array.IndexOf(this.numberFileSize, this.ParseIntOption(optionGroup, "AdvancedTextEditorFeatureMaxSize"));
			}
			// Runs even when the group is not a StudioOptionGroup, so enable states still follow
			// the checkboxes.
			this.SetEnableStates();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.chkEnableSyntaxHighlight = new System.Windows.Forms.CheckBox();
			this.lbSyntaxHighlightMaxSize = new System.Windows.Forms.Label();
			this.cbSyntaxHighlightMaxSize = new System.Windows.Forms.ComboBox();
			this.chkEnableAdvancedTextEditorFeatures = new System.Windows.Forms.CheckBox();
			this.cbAdvancedTextEditorFeatureMaxSize = new System.Windows.Forms.ComboBox();
			this.lbAdvancedTextEditorFeatureMaxSize = new System.Windows.Forms.Label();
			this.lbEditorPerformance = new System.Windows.Forms.Label();
			this.lbEditorPerformanceLine = new Devart.Shell.Controls.LineControl();
			this.SuspendLayout();
			// 
			// chkEnableSyntaxHighlight
			// 
			this.chkEnableSyntaxHighlight.AutoSize = true;
			this.chkEnableSyntaxHighlight.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkEnableSyntaxHighlight.Location = new System.Drawing.Point(16, 16);
			this.chkEnableSyntaxHighlight.Name = "chkEnableSyntaxHighlight";
			this.chkEnableSyntaxHighlight.Size = new System.Drawing.Size(140, 18);
			this.chkEnableSyntaxHighlight.TabIndex = 2;
			this.chkEnableSyntaxHighlight.Text = "Enable syntax &highlight";
			this.chkEnableSyntaxHighlight.UseVisualStyleBackColor = true;
			this.chkEnableSyntaxHighlight.CheckedChanged += new System.EventHandler(this.chkEnableSyntaxHighlight_CheckedChanged);
			// 
			// lbSyntaxHighlightMaxSize
			// 
			this.lbSyntaxHighlightMaxSize.AutoSize = true;
			this.lbSyntaxHighlightMaxSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lbSyntaxHighlightMaxSize.Location = new System.Drawing.Point(24, 37);
			this.lbSyntaxHighlightMaxSize.Name = "lbSyntaxHighlightMaxSize";
			this.lbSyntaxHighlightMaxSize.Size = new System.Drawing.Size(130, 13);
			this.lbSyntaxHighlightMaxSize.TabIndex = 3;
			this.lbSyntaxHighlightMaxSize.Text = "Maximum file size:";
			// 
			// cbSyntaxHighlightMaxSize
			// 
			this.cbSyntaxHighlightMaxSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbSyntaxHighlightMaxSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbSyntaxHighlightMaxSize.FormattingEnabled = true;
			this.cbSyntaxHighlightMaxSize.Location = new System.Drawing.Point(140, 34);
			this.cbSyntaxHighlightMaxSize.Name = "cbSyntaxHighlightMaxSize";
			this.cbSyntaxHighlightMaxSize.Size = new System.Drawing.Size(76, 21);
			this.cbSyntaxHighlightMaxSize.TabIndex = 4;
			this.cbSyntaxHighlightMaxSize.SelectedIndexChanged += new System.EventHandler(this.cbSyntaxHighlightMaxSize_SelectedIndexChanged);
			// 
			// chkEnableAdvancedTextEditorFeatures
			// 
			this.chkEnableAdvancedTextEditorFeatures.AutoSize = true;
			this.chkEnableAdvancedTextEditorFeatures.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkEnableAdvancedTextEditorFeatures.Location = new System.Drawing.Point(16, 61);
			this.chkEnableAdvancedTextEditorFeatures.Name = "chkEnableAdvancedTextEditorFeatures";
			this.chkEnableAdvancedTextEditorFeatures.Size = new System.Drawing.Size(264, 18);
			this.chkEnableAdvancedTextEditorFeatures.TabIndex = 5;
			this.chkEnableAdvancedTextEditorFeatures.Text = "Enable advanced text editor features (e.g. word wrap)";
			this.chkEnableAdvancedTextEditorFeatures.UseVisualStyleBackColor = true;
			this.chkEnableAdvancedTextEditorFeatures.CheckedChanged += new System.EventHandler(this.chkEnableAdvancedTextEditorFeatures_CheckedChanged);
			// 
			// cbAdvancedTextEditorFeatureMaxSize
			// 
			this.cbAdvancedTextEditorFeatureMaxSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbAdvancedTextEditorFeatureMaxSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbAdvancedTextEditorFeatureMaxSize.FormattingEnabled = true;
			this.cbAdvancedTextEditorFeatureMaxSize.Location = new System.Drawing.Point(140, 79);
			this.cbAdvancedTextEditorFeatureMaxSize.Name = "cbAdvancedTextEditorFeatureMaxSize";
			this.cbAdvancedTextEditorFeatureMaxSize.Size = new System.Drawing.Size(76, 21);
			this.cbAdvancedTextEditorFeatureMaxSize.TabIndex = 7;
			this.cbAdvancedTextEditorFeatureMaxSize.SelectedIndexChanged += new System.EventHandler(this.cbAdvancedTextEditorFeatureMaxSize_SelectedIndexChanged);
			// 
			// lbAdvancedTextEditorFeatureMaxSize
			// 
			this.lbAdvancedTextEditorFeatureMaxSize.AutoSize = true;
			this.lbAdvancedTextEditorFeatureMaxSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lbAdvancedTextEditorFeatureMaxSize.Location = new System.Drawing.Point(24, 82);
			this.lbAdvancedTextEditorFeatureMaxSize.Name = "lbAdvancedTextEditorFeatureMaxSize";
			this.lbAdvancedTextEditorFeatureMaxSize.Size = new System.Drawing.Size(130, 13);
			this.lbAdvancedTextEditorFeatureMaxSize.TabIndex = 6;
			this.lbAdvancedTextEditorFeatureMaxSize.Text = "Maximum file size:";
			// 
			// lbEditorPerformance
			// 
			this.lbEditorPerformance.AutoSize = true;
			this.lbEditorPerformance.Location = new System.Drawing.Point(8, 0);
			this.lbEditorPerformance.Name = "lbEditorPerformance";
			this.lbEditorPerformance.Size = new System.Drawing.Size(96, 13);
			this.lbEditorPerformance.TabIndex = 0;
			this.lbEditorPerformance.Text = "Editor performance";
			// 
			// lbEditorPerformanceLine
			// 
			this.lbEditorPerformanceLine.Location = new System.Drawing.Point(10, 6);
			this.lbEditorPerformanceLine.Name = "lbEditorPerformanceLine";
			this.lbEditorPerformanceLine.Size = new System.Drawing.Size(421, 2);
			this.lbEditorPerformanceLine.Vertical = false;
			// 
			// TextEditorOptionsPageAdvanced
			// 
			this.Controls.Add(this.lbEditorPerformance);
			this.Controls.Add(this.lbEditorPerformanceLine);
			this.Controls.Add(this.cbAdvancedTextEditorFeatureMaxSize);
			this.Controls.Add(this.lbAdvancedTextEditorFeatureMaxSize);
			this.Controls.Add(this.chkEnableAdvancedTextEditorFeatures);
			this.Controls.Add(this.cbSyntaxHighlightMaxSize);
			this.Controls.Add(this.lbSyntaxHighlightMaxSize);
			this.Controls.Add(this.chkEnableSyntaxHighlight);
			this.Name = "TextEditorOptionsPageAdvanced";
			this.Size = new System.Drawing.Size(434, 313);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private void chkEnableSyntaxHighlight_CheckedChanged(object sender, EventArgs e)
		{
			this.SetEnableStates();
		}

		private void chkEnableAdvancedTextEditorFeatures_CheckedChanged(object sender, EventArgs e)
		{
			this.SetEnableStates();
		}

		private void cbSyntaxHighlightMaxSize_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Keeps the advanced index no greater than the syntax index, e.g. dropping syntax to
			// "1 Mb" (1) while advanced is "10 Mb" (3) pulls advanced down to 1; the resulting
			// event from the other combo finds nothing to fix, so no loop occurs.
			if (this.cbSyntaxHighlightMaxSize.SelectedIndex < this.cbAdvancedTextEditorFeatureMaxSize.SelectedIndex)
			{
				this.cbAdvancedTextEditorFeatureMaxSize.SelectedIndex = this.cbSyntaxHighlightMaxSize.SelectedIndex;
			}
		}

		private void cbAdvancedTextEditorFeatureMaxSize_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.cbAdvancedTextEditorFeatureMaxSize.SelectedIndex > this.cbSyntaxHighlightMaxSize.SelectedIndex)
			{
				this.cbSyntaxHighlightMaxSize.SelectedIndex = this.cbAdvancedTextEditorFeatureMaxSize.SelectedIndex;
			}
		}

		/// <summary>
		/// The advanced-features checkbox depends on syntax highlighting, and its size combo needs
		/// both checkboxes checked.
		/// </summary>
		private void SetEnableStates()
		{
			this.cbSyntaxHighlightMaxSize.Enabled = this.chkEnableSyntaxHighlight.Checked;
			this.chkEnableAdvancedTextEditorFeatures.Enabled = this.chkEnableSyntaxHighlight.Checked;
			this.cbAdvancedTextEditorFeatureMaxSize.Enabled = this.chkEnableSyntaxHighlight.Checked && this.chkEnableAdvancedTextEditorFeatures.Checked;
		}

		/// <summary>
		/// Falls back to the option's default when the stored text is not an integer; if the
		/// default also fails to parse, TryParse leaves i at 0.
		/// </summary>
		private int ParseIntOption(Shell.IOptionGroup optionGroup, string optionName)
		{
			int i;
			if (Int32.TryParse(optionGroup.GetValue(optionName).ToString(), out i))
			{
				return i;
			}
			Int32.TryParse(optionGroup.GetDefaultValue(optionName).ToString(), out i);
			return i;
		}
	}
}
