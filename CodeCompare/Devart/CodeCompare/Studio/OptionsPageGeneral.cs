/*
 * Embeds a docked GeneralPageControl that edits two option sets at once, FileCompareOptions and
 * CodeCompareOptions, both fetched from storage. LoadToControls hands both to the control and
 * refreshes its visuals, and ApplyChanges has the control write its edits back into them.
 */
using System.Windows.Forms;
using Devart.FileCompare;
using Devart.Shell.Controls;

namespace Devart.CodeCompare.Studio
{
  public class OptionsPageGeneral : BaseOptionsControl
  {
    GeneralPageControl pageControl;

    public OptionsPageGeneral()
    {
      InitializeComponent();
    }

    public override string DocumentationUrl
    {
      get { return Devart.Shell.Utils.OnlineDocumentationHelper.CodeComparisonOptionUrl; }
    }

    protected sealed override bool ScaleChildren
    {
      get { return false; }
    }

    public sealed override void LoadToControls()
    {
      pageControl.SetOptions(GlobalServices.OptionsStorage.GetOptions<FileCompareOptions>(), GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>());
      pageControl.UpdateVisuals();
    }

    public override void ApplyChanges()
    {
      // The arguments keep the same order as in LoadToControls: file options first, code options
      // second.
      pageControl.GetOptions(GlobalServices.OptionsStorage.GetOptions<FileCompareOptions>(), GlobalServices.OptionsStorage.GetOptions<CodeCompareOptions>());
    }

    void InitializeComponent()
    {
      this.pageControl = new GeneralPageControl("none");
      this.SuspendLayout();
      // 
      // pageControl
      // 
      this.pageControl.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pageControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
      this.pageControl.Location = new System.Drawing.Point(0, 0);
      this.pageControl.Name = "pageControl";
      this.pageControl.TabIndex = 0;
      this.pageControl.Size = new System.Drawing.Size(408, 245);
      this.pageControl.HideVsSpecificOptions = true;
      // 
      // OptionsPageGeneral
      // 
      this.Name = "OptionsPageGeneral";
      this.Controls.Add(this.pageControl);
      this.ResumeLayout(false);
    }
  }
}
