/*
 * An action that is always enabled and always reports success; executing it ignores its arguments
 * and shows the license form with the global product info.
 */
using Devart.Common.IoC;
namespace Devart.CodeCompare.Vs
{
  
  public class VSRegisterProductAction : IAction
  {
    public VSRegisterProductAction()
    {
    }

    public bool Enabled
    {
      get
      {
        return true;
      }
    }

    public string Description
    {
      get
      {
        return "Register product";
      }
    }

    public bool Execute(params object[] args)
    {
      LicenseForm.Show(GlobalServices.ProductInfo);
      return true;
    }
  }
}
