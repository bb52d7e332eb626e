/*
 * Language-menu entry fixed to the localized PHP name; the base class applies it, latches it when
 * current and hides it when unsupported.
 */
using Devart.Shell.TextCompare;
using Devart.CodeCompare.Properties;
using Devart.FileCompare;

namespace Devart.CodeCompare.Vs
{
  public class VsChoosePHPExtensionAction : VsChooseSpecificExtensionBaseAction
  {
    public VsChoosePHPExtensionAction(FileCompareControl compareControl) : base(compareControl) { }

    public override string Language
    {
      get { return Strings.VsView_Item_PHP; }
    }
  }
}
