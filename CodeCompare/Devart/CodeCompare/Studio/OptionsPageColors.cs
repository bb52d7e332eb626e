/*
 * Hosts a ColorsPageControl that fills the whole page and moves CompareOptions between option
 * storage and it: LoadToControls pushes the stored values in and refreshes the visuals, and
 * ApplyChanges has the control write its state back into the options object fetched from storage.
 */
using System.Windows.Forms;

using Devart.Shell.Compare;
using Devart.Shell.Controls;

namespace Devart.CodeCompare.Studio
{
  public class OptionsPageColors : BaseOptionsControl
  {
    ColorsPageControl pageControl;

    public OptionsPageColors()
    {
      InitializeComponent();
    }

    public override string DocumentationUrl
    {
      get { return Devart.Shell.Utils.OnlineDocumentationHelper.CodeComparisonOptionUrl; }
    }

    /// <summary>
    /// Sealed, so derived pages cannot turn child scaling back on.
    /// </summary>
    protected sealed override bool ScaleChildren
    {
      get { return false; }
    }

    public sealed override void LoadToControls()
    {
      pageControl.SetOptions(GlobalServices.OptionsStorage.GetOptions<CompareOptions>());
      pageControl.UpdateVisuals();
    }

    public override void ApplyChanges()
    {
      pageControl.GetOptions(GlobalServices.OptionsStorage.GetOptions<CompareOptions>());
    }

    void InitializeComponent()
    {
      this.pageControl = new ColorsPageControl();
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
      this.pageControl.HideVsSpecificOptions = true;
      // 
      // OptionsPageColors
      // 
      this.Name = "OptionsPageColors";
      this.Controls.Add(this.pageControl);
      this.ResumeLayout(false);
    }
  }
}
