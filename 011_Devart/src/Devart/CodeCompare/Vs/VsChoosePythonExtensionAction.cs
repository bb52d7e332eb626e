/*
 * Language-menu entry fixed to the localized Python name; the base class applies it, latches it
 * when current and hides it when unsupported.
 */
using Devart.Shell.TextCompare;
using Devart.CodeCompare.Properties;
using Devart.FileCompare;

namespace Devart.CodeCompare.Vs
{
  public class VsChoosePythonExtensionAction : VsChooseSpecificExtensionBaseAction
  {
    public VsChoosePythonExtensionAction(FileCompareControl compareControl) : base(compareControl) { }

    public override string Language
    {
      get { return Strings.VsView_Item_Python; }
    }
  }
}
