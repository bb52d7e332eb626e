/*
 * Helpers for the compare actions. InstantiateDiffDoc opens a moniker file through Visual Studio's
 * open-document service, marks its hierarchy item expandable, sets a caption and shows the frame.
 * GetDefaultDiffName builds numbered file names in the temp folder.
 */
using Devart.Common.IoC;
using Devart.FolderCompare;
using EnvDTE80;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.IO;

namespace Devart.CodeCompare.Vs {
  public static class VsCreateActionUtils {
    /// <summary>
    /// The caption is "Diff (name)" for a file compare pane and "Folder (name)" for a folder pane.
    /// Otherwise it is the moniker's name without extension, e.g. "Compare-2" for
    /// "Compare-2.codecompare". If opening fails, nothing else happens.
    /// </summary>
    public static void InstantiateDiffDoc(string docMoniker) {
      IocServiceProvider serviceProvider = GlobalServices.ServiceProvider; 
      IVsWindowFrame windowFrame; 
      uint itemid;
      IVsUIHierarchy hierarchy;
      Guid logicalView = VSConstants.LOGVIEWID_Primary;
      Microsoft.VisualStudio.OLE.Interop.IServiceProvider spv;
      if (ErrorHandler.Succeeded((serviceProvider.GetService(typeof(SVsUIShellOpenDocument)) as IVsUIShellOpenDocument).OpenDocumentViaProject(docMoniker, ref logicalView, out spv, out hierarchy, out itemid, out windowFrame))) {
        VsDocumentUtils.SetItemExpandable(hierarchy, itemid, true);
        string caption = string.Empty;

        ComparePane comparePane = VsDocumentUtils.GetDocView<ComparePane>(windowFrame); //-V5609
        if (comparePane != null) {
          caption = comparePane.GetDocumentName();
          if (!string.IsNullOrEmpty(caption)) {
            caption = string.Format("Diff ({0})", caption);
          }
        }
        else {
          VsFolderCompareWindowPane vsFolderCompareWindowPane = VsDocumentUtils.GetDocView<VsFolderCompareWindowPane>(windowFrame);
          if (vsFolderCompareWindowPane != null) {
            caption = vsFolderCompareWindowPane.GetDocumentName();
            if (!string.IsNullOrEmpty(caption)) {
              caption = string.Format("Folder ({0})", caption);
            }
          }
        }

        if (string.IsNullOrEmpty(caption)) {
          caption = Path.GetFileNameWithoutExtension(docMoniker);
        }

        VsDocumentUtils.SetItemCaptionChecked(hierarchy, itemid, caption, true);
        windowFrame.Show();
      }
    }
    
    /// <summary>
    /// With diffCounter 1 it returns "Compare.codecompare" in the temp folder and sets the counter
    /// to 2. The next call gives "Compare-2.codecompare".
    /// </summary>
    public static string GetDefaultDiffName(string baseName, ref int diffCounter, string extension) {
      string fileName = string.Empty;
      string counterValue = string.Empty;
      if (diffCounter > 1)
        counterValue = "-" + diffCounter.ToString();
      fileName = baseName + counterValue + extension;
      diffCounter++;
      return Path.Combine(Path.GetTempPath(), fileName);
    }
  }
}
