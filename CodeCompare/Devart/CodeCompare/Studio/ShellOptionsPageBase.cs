/*
 * Serves as a base for options pages backed by a shell option group named by a string id.
 * LoadToControls opens an edit session for that group and passes the group to
 * LoadToOptionsControl. ApplyChanges closes the session with true, and DiscardChanges closes it
 * with false.
 */
using Devart.Shell;
using Devart.Shell.Controls;

namespace Devart.CodeCompare.Studio
{
  public partial class ShellOptionsPageBase : BaseOptionsControl
  {
    private string optionsGroupId;
    private IOptionGroup optionGroup;

    public ShellOptionsPageBase(string optionsGroupId)
    {
      this.optionsGroupId = optionsGroupId;
    }

    protected IOptionGroup OptionGroup
    {
      get { return optionGroup; }
    }

    public sealed override void LoadToControls()
    {
      optionGroup = ServiceManager.Options.StartEditGroup(optionsGroupId);
      // When StartEditGroup returns null, the controls are left unfilled and OptionGroup stays
      // null. ApplyChanges and DiscardChanges still call FinishEditGroup with the stored id.
      if (optionGroup != null)
        LoadToOptionsControl(this.optionGroup);
    }

    public override void ApplyChanges()
    {
      ServiceManager.Options.FinishEditGroup(optionsGroupId, true);
    }

    public override void DiscardChanges()
    {
      ServiceManager.Options.FinishEditGroup(optionsGroupId, false);
    }
  }
}
