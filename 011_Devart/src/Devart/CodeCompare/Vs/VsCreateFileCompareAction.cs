/*
 * File comparison action for Visual Studio. It supplies the CreateFileCompareAction steps: an
 * empty temp moniker file, a pre-check through OpenComparison, reuse of an already open
 * comparison, and opening via VsCreateActionUtils.
 */
using Devart.FileCompare;
using Devart.Shell.Compare;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace Devart.CodeCompare.Vs {
  public class VsCreateFileCompareAction : CreateFileCompareAction {
    /// <summary>
    /// Static, so numbering continues across instances for the process lifetime.
    /// </summary>
    static int diffCounter = 1;

    /// <summary>
    /// Checks for updates, then recreates an empty file at the next temp name. A file left there
    /// earlier is deleted first, so the document opens on an empty file.
    /// </summary>
    protected override string GenerateMoniker() {
      UpdateChecker.CheckForUpdates();
      string filename = VsCreateActionUtils.GetDefaultDiffName("Compare", ref diffCounter, ".codecompare");
      if (File.Exists(filename)) {
        File.Delete(filename);
      }
      File.Create(filename).Close();
      return filename;
    }

    protected override bool CheckBeforeExecuting(ComparedArgs args) {
      PendingRegistry.TakeAll();

      return VsDocumentUtils.OpenComparison(args.ToArray());
    }

    protected override void InstantiateDiffDoc(string docMoniker, ComparedArgs args) {
      VsCreateActionUtils.InstantiateDiffDoc(docMoniker);
    }

    /// <summary>
    /// Looks up an open pane by the paths of the compared files; if one is found, it is activated
    /// and no new document is needed.
    /// </summary>
    protected override bool TryToActivateOpenedComparison(ComparedArgs args) {
      ComparePane instance = VsDocumentUtils.FindCompareWindowPane(
        new List<ComparedFile>(args.ToArray()).ConvertAll<string>((e => e.File)).ToArray());
      
      if (instance != null) {
        instance.ActivateCompare();
        return true;
      }

      return false;
    }
  }
}
