/*
 * Embeds a docked FilePageControl bound to FileCompareOptions: LoadToControls copies the stored
 * options into the control and then calls UpdateVisuals, and ApplyChanges asks the control to
 * write its edits back into the options object fetched from storage.
 */
using System.Windows.Forms;

using Devart.FileCompare;
using Devart.Shell.Controls;

namespace Devart.CodeCompare.Studio
{
  public class OptionsPageFile : BaseOptionsControl
  {
    FilePageControl pageControl;

    public OptionsPageFile()
    {
      InitializeComponent();
    }

    public override string DocumentationUrl
    {
      get { return Devart.Shell.Utils.OnlineDocumentationHelper.CodeComparisonOptionUrl; }
    }

    /// <summary>
    /// Sealed as false, so subclasses cannot re-enable child scaling.
    /// </summary>
    protected sealed override bool ScaleChildren
    {
      get { return false; }
    }

    public sealed override void LoadToControls()
    {
      pageControl.SetOptions(GlobalServices.OptionsStorage.GetOptions<FileCompareOptions>());
      pageControl.UpdateVisuals();
    }

    public override void ApplyChanges()
    {
      pageControl.GetOptions(GlobalServices.OptionsStorage.GetOptions<FileCompareOptions>());
    }

    void InitializeComponent()
    {
      this.pageControl = new Devart.FileCompare.FilePageControl();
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
      // 
      // OptionsPageFile
      // 
      this.Name = "OptionsPageFile";
      this.Controls.Add(this.pageControl);
      this.ResumeLayout(false);
    }
  }
}
