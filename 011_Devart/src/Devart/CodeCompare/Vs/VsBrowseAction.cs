using System;
using System.Windows.Forms;

using Devart.Common.IoC;

using Devart.CodeCompare.Properties;
using Devart.FileCompare;
using Devart.Shell.Compare;
using System.IO;
using Devart.Shell.TextCompare;

namespace Devart.CodeCompare.Vs
{
  public class VsBrowseAction : BrowseAction
  {
    public VsBrowseAction(IocServiceProvider serviceProvider, FileCompareControl compareControl) : base(serviceProvider, compareControl) { }

    /// <summary>
    /// Aligns highlighting: other units take the base unit's extension when their language service
    /// differs, unless modified, temporary, not expanded or extension-less. Skipped for
    /// WindowFrameEditor bases.
    /// </summary>
    protected override bool OnAfterApplyAllFiles(FileCompareUnit baseUnit)
    {
      // Change language for opened files to support cases, when the baseUnit and other tabs has different languages GUID and as consequence different highlighting
      if (!(baseUnit.Editor is WindowFrameEditor))
      {
        string baseExtension;
        Guid baseLanguageGuid;
        GetGuidByFileExtension(baseUnit.ComparedFile, out baseExtension, out baseLanguageGuid);

        foreach (CompareUnit unit in CompareControl.UnitsContainer)
        {
          if (unit != baseUnit)
          {
            FileCompareUnit fileCompareUnit = unit as FileCompareUnit;

            // LanguageExt, when set, overrides the file's own extension.
            string unitExtension = string.IsNullOrEmpty(fileCompareUnit.ComparedFile.LanguageExt) 
              ? Path.GetExtension(fileCompareUnit.ComparedFile.File)
              : fileCompareUnit.ComparedFile.LanguageExt;
            string filePath = fileCompareUnit.ComparedFile.File;

            if (!unit.Editor.Modified && !string.IsNullOrEmpty(unitExtension) && 
              baseLanguageGuid != VsLanguageServiceUtils.GetLanguageServiceGuidByExtension(unitExtension, filePath) && // if languages are diffrent
              VsDocumentUtils.IsOpenedFileNew(fileCompareUnit.ComparedFile.File) &&
              !fileCompareUnit.ComparedFile.IsTempFile
            )
              fileCompareUnit.SetExtension(baseExtension, true);
          }
        }
      }

      return true;
    }

    protected override bool OnValidateFileChoosed(string filePath)
    {
      if (!base.OnValidateFileChoosed(filePath))
        return false;

      // VS 2008 uses hash tables. The same key (doc cookie, term status left) can be added twice.
      // The documents aren't disposed, so if we add met keys one more time - exception gets thrown.
      if (CompareControl.IsFileAlreadyOpened(filePath))
      {
        ServiceProvider.Resolve<IMessageService>().ShowMessage(Strings.VsBrowseAction_OpeningSameFile, MessageBoxIcon.Exclamation);
        return false;
      }

      // IsDisposed is checked after CompareSingleFile, so a control disposed during that call
      // still rejects the file.
      return VsDocumentUtils.CompareSingleFile(filePath) && !CompareControl.IsDisposed;
    }

    /// <summary>
    /// Returns the extension to apply and its language service GUID; LanguageExt overrides the file
    /// extension.
    /// </summary>
    private void GetGuidByFileExtension(ComparedFile comparedFile, out string ext, out Guid guid)
    {
      // if extension isn't set, use File extension
      ext = string.IsNullOrEmpty(comparedFile.LanguageExt)
        ? Path.GetExtension(comparedFile.File)
        : comparedFile.LanguageExt;

      bool isGuidFromCache;
      guid = VsLanguageServiceUtils.GetLanguageServiceGuidByExtension(ext, comparedFile.File, out isGuidFromCache);
      // Only a freshly resolved GUID is checked: if it is the XML service and that differs from
      // the text service, the plain-text extension is used instead.
      if (!isGuidFromCache)
        if (VsLanguageServiceUtils.XmlLanguageServiceGuid != VsLanguageServiceUtils.TextLanguageServiceGuid && guid == VsLanguageServiceUtils.XmlLanguageServiceGuid) // if text is rendered as XML
          ext = Strings.VsBrowseAction_ExtesionForPlainTextFile;
    }
  }
}
