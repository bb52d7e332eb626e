/*
 * Base for fixed-language menu entries. Latched is on when the language shared by all visible
 * editors equals this entry's Language, and Visible is on only when that name appears in the
 * supported user language list.
 */
using System;
using Devart.Shell.TextCompare;
using Devart.FileCompare;
using Devart.Common.IoC;

namespace Devart.CodeCompare.Vs
{
  public class VsChooseSpecificExtensionBaseAction : VsChooseExtensionAction, IAction, ILatchedAction, IVisibleAction
  {
    public VsChooseSpecificExtensionBaseAction(FileCompareControl compareControl) : base(compareControl) { }

    #region ILatchedAction Members

    public bool Latched
    {
      get { return CurrentLanguage == Language; }
    }

    #endregion

    #region IVisibleAction Members

    public bool Visible
    {
      get { return Array.IndexOf<string>(VsLanguageServiceUtils.SupportedUserLanguageNames, Language) >= 0; }
    }

    #endregion
  }
}
