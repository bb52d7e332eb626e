/*
 * Customizes the browse action for the Studio compare window. A chosen file is accepted only if
 * the base checks pass, it isn't already open in the compare control, and FileValidator accepts
 * it. Once all files are applied, untouched new units take on the base unit's language, and the
 * document window is told its state changed. CheckLayout forces the main form to lay out again
 * when its top toolbar dock sits too close to the window's top edge.
 */
using Devart.Shell.Studio;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Devart.Shell.TextCompare;
using Devart.Shell.Compare;
using Devart.Shell.Utils;
using Devart.Shell;
using Devart.FileCompare;
using Devart.Common.IoC;
using Devart.CodeCompare;

namespace Devart.CodeCompare.Studio
{
 public class StudioBrowseAction : BrowseAction
 {
  public StudioBrowseAction(IocServiceProvider serviceProvider, FileCompareControl compareControl) : base(serviceProvider, compareControl) { }
  protected override bool OnValidateFileChoosed(string filePath)
  {
   if (!base.OnValidateFileChoosed(filePath))
    return false;
   // A path already shown in the compare control is rejected with a warning instead of being
   // opened a second time.
   if (CompareControl.IsFileAlreadyOpened(filePath))
   {
    ServiceProvider.Resolve<IMessageService>().ShowMessage(CodeCompareSR.MsgFileAlreadyOpened, MessageBoxIcon.Exclamation);
    return false;
   }
   bool res = FileValidator.ValidateSingleFile(filePath);
   return res;
  }

  protected override bool OnAfterApplyAllFiles(FileCompareUnit baseUnit)
  {
   FileCompareUnit comparedUnit;
   string ext;
   LanguageTypes unitTypes;
   // An explicit LanguageExt takes priority, so a file without one uses its own extension from
   // Path.GetExtension, e.g. ".cs".
   string baseExt = string.IsNullOrEmpty(baseUnit.ComparedFile.LanguageExt) ? Path.GetExtension(baseUnit.ComparedFile.File) : baseUnit.ComparedFile.LanguageExt;
   bool fallback;
   unitTypes = LanguageCatalog.DetectLanguageFromFile(baseUnit.ComparedFile, out fallback);
   // When detection positively finds plain text rather than falling back to it, a formatted,
   // lower-cased language name replaces the extension that other units will receive.
   if (!fallback && unitTypes == LanguageTypes.Text)
    baseExt = String.Format(StudioLexAuAsmEditors.AutoName + CodeCompareSR.MsgNoFileTypeSuffix, LanguageCatalog.GetLanguageName(unitTypes)).ToLower();
   foreach (CompareUnit unit in CompareControl.UnitsContainer)
    if (unit != baseUnit)
    {
     comparedUnit = unit as FileCompareUnit;
     ext = string.IsNullOrEmpty(comparedUnit.ComparedFile.LanguageExt) ? Path.GetExtension(comparedUnit.ComparedFile.File) : comparedUnit.ComparedFile.LanguageExt;
     // Only units that are unmodified, have an extension, are detected as a different language and
     // are reported new get retyped, so edited or saved files keep their own language.
     if (!unit.Editor.Modified && !String.IsNullOrEmpty(ext) && unitTypes != LanguageCatalog.DetectLanguage(comparedUnit.ComparedFile) && ServiceProvider.Resolve<IStudioFilesHelper>().IsFileNew(comparedUnit))
     {
      comparedUnit.SetExtension(baseExt, false);
      if (comparedUnit.Editor is Devart.Shell.ISyntaxEditor)
       (comparedUnit.Editor as Devart.Shell.ISyntaxEditor).LanguageType = unitTypes;
     }
    }
   ServiceProvider.Resolve<IDocument>().Window.OnDocumentStateChanged();
   return true;
  }

  protected override void CheckLayout()
  {
   Form mainForm = ServiceManager.TryGetService<IMainForm>() as Form;
   if (mainForm != null && mainForm.WindowState != FormWindowState.Minimized)
    foreach (object baseControl in mainForm.Controls)
     if (baseControl is DevExpress.XtraBars.BarDockControl)
      if ((baseControl as DevExpress.XtraBars.BarDockControl).Dock == DockStyle.Top)
       if ((baseControl as DevExpress.XtraBars.BarDockControl).PointToScreen(Point.Empty).Y < mainForm.Top + 8)
       {
        FormBorderStyle bs = mainForm.FormBorderStyle;
        // Switching to another border style and restoring it makes WinForms reapply the window
        // frame, and the break stops after the first matching dock.
        mainForm.FormBorderStyle = FormBorderStyle.FixedDialog;
        mainForm.FormBorderStyle = bs;
        mainForm.PerformLayout();
        break;
       }
  }
 }
}
