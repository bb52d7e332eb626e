/*
 * Embeds a docked FolderFilterPageControl over FolderCompareOptions, the same options type that
 * the folder comparison and misc pages read and write. LoadToControls fills the control from
 * storage, and ApplyChanges writes the control's edits back into the fetched options object.
 */
using System.Windows.Forms;

using Devart.FolderCompare;
using Devart.Shell.Controls;

namespace Devart.CodeCompare.Studio
{
  public class OptionsPageFolderFilter : BaseOptionsControl
  {
    FolderFilterPageControl pageControl;

    public OptionsPageFolderFilter()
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
      pageControl.SetOptions(GlobalServices.OptionsStorage.GetOptions<FolderCompareOptions>());
    }

    public override void ApplyChanges()
    {
      pageControl.GetOptions(GlobalServices.OptionsStorage.GetOptions<FolderCompareOptions>());
    }

    void InitializeComponent()
    {
      this.pageControl = new Devart.FolderCompare.FolderFilterPageControl();
      this.SuspendLayout();
      // 
      // pageControl
      // 
      this.pageControl.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pageControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
      this.pageControl.Location = new System.Drawing.Point(0, 0);
      this.pageControl.Name = "pageControl";
      this.pageControl.Size = new System.Drawing.Size(408, 245);
      this.pageControl.TabIndex = 0;
      // 
      // OptionsPageFolderFilter
      // 
      this.Name = "OptionsPageFolderFilter";
      this.Controls.Add(this.pageControl);
      this.ResumeLayout(false);
    }
  }
}
