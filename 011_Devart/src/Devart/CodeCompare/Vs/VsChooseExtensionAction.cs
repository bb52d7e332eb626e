/*
 * Switches the highlighting language of the Visual Studio editors in a file compare control. The
 * typed Execute turns a language name into an extension and sets that extension on each
 * editor-backed unit that uses another language. CurrentLanguage reports the one language that all
 * visible units share, and Enabled needs at least one visible editor. The IAction entry point
 * takes the target from Language when it is set, else from its first argument.
 */
using Devart.Shell.TextCompare;
using System.Windows.Forms;
using Devart.CodeCompare.Properties;
using Devart.Common.IoC;
using Devart.FileCompare;

namespace Devart.CodeCompare.Vs
{
  public class VsChooseExtensionAction : IAction
  {
    FileCompareControl compareControl;
    /// <summary>
    /// Null by default, in which case IAction.Execute reads the language name from its arguments;
    /// subclasses that override Language bypass this field.
    /// </summary>
    string language;

    public VsChooseExtensionAction(FileCompareControl compareControl)
    {
      this.compareControl = compareControl;
    }
    #region IAction Content

    public string[] LanguageList
    {
      get { return VsLanguageServiceUtils.SupportedUserLanguageNames; }
    }
    public virtual string Language
    {
      get { return language; }
      set { language = value; }
    }

    public string CurrentLanguage
    {
      get
      {
        string languageName = null;

        foreach (CompareUnit unit in compareControl.UnitsContainer.VisibleUnits)
        {
          if (unit.Editor is VsEditorAdapter)
          {
            string name = VsLanguageServiceUtils.GetLanguageServiceName(VsLanguageServiceUtils.GetLanguageServiceGuidByEditor(unit.Editor as VsEditorAdapter));
            // Mixed languages (say C# then VB), an unresolved name or any unit without a Visual
            // Studio editor yield an empty string.
            if (null != languageName && languageName != name || string.IsNullOrEmpty(name))
              return string.Empty;

            languageName = name;
          }
          else
            return string.Empty;
        }

        // Null when there are no visible units.
        return languageName;
      }
    }

    public bool Execute(string languageName)
    {
      string ext = VsLanguageServiceUtils.GetLanguageServiceExtension(languageName);

      foreach (CompareUnit unit in compareControl.UnitsContainer)
      {
        VsEditorAdapter adapter = unit.Editor as VsEditorAdapter;
        if (adapter != null && VsLanguageServiceUtils.GetLanguageServiceName(VsLanguageServiceUtils.GetLanguageServiceGuidByEditor(adapter)) != languageName)
        {
          // A false result from SetExtension ends the loop, so later units keep their old
          // language, yet the method still returns true.
          if (!((FileCompareUnit)unit).SetExtension(ext, true)) // Stop all after first error
            break;
        }
      }

      return true;
    }

    #endregion

    #region IAction Members

    public bool Enabled
    {
      get
      {
        foreach (CompareUnit unit in compareControl.UnitsContainer.VisibleUnits)
          if (unit.Editor is VsEditorAdapter)
            return true;

        return false;
      }
    }
    public string Description
    {
      get { return Strings.VsView_Item_Language; }
    }
    bool IAction.Execute(object[] args)
    {
      if (!string.IsNullOrEmpty(Language))
        return Execute(Language);
      else
        return Execute(args[0].ToString());
    }
    #endregion
  }
}
