/*
 * Action that starts a file comparison from the active document. Enabled decides, from the active
 * window frame, whether the action applies. CreateDefaultArgs puts the active document on the left
 * and leaves the right side without a file.
 */
using System;
using System.IO;
using Devart.Common;
using Devart.Common.IoC;
using Devart.FileCompare;
using Devart.Shell.Compare;
using Microsoft.VisualStudio.Shell.Interop;


namespace Devart.CodeCompare.Vs {
  public class VsCreateFromExistingAction : VsCreateFileCompareAction {
    /// <summary>
    /// Returns false with no active frame, on a compare frame and on a folder compare frame. A
    /// frame with a nested compare frame depends on SupportsNewWindow; any other frame returns
    /// true. The nested check runs before the folder check. Exceptions are traced and give false.
    /// </summary>
    public override bool Enabled { 
      get { 
        try {
          IVsWindowFrame windowFrame = GlobalServices.ServiceProvider.Resolve<ActiveFrameProvider>().GetActiveWindowFrame();
          if (windowFrame != null) {
            if (VsDocumentUtils.IsCompareFrame(windowFrame)) {
              return false;
            }
            else if (VsDocumentUtils.HasNestedCompareFrame(windowFrame)) {
              return VsDocumentUtils.SupportsNewWindow(windowFrame);
            }
            else if (VsDocumentUtils.IsFolderCompareFrame(windowFrame)) {
              return false;
            }

            return true;
          }
        }
        catch (Exception ex) {
          Tracer.WriteError(ex);
        }
        return false;
      } 
    }

    /// <summary>
    /// The left side gets the active document's full path, plus its caption when the file is new.
    /// The right side only gets the left file's extension as LanguageExt, e.g. ".cs" for "a.cs", so
    /// both sides use the same language. With no active document the base arguments are used.
    /// </summary>
    protected override ComparedArgs CreateDefaultArgs() {
      if (VsDocumentUtils.GetActiveDocument() != null) {
        var leftFile = new ComparedFile();
        var rightFile = new ComparedFile();
        leftFile.File = VsDocumentUtils.GetActiveDocument().FullName;
        // The caption is used as the title only when the file is new.
        if (VsDocumentUtils.IsOpenedFileNew(leftFile.File)) {
          leftFile.Title = VsDocumentUtils.GetCaptionByPath(leftFile.File);
        }
        rightFile.LanguageExt = Path.GetExtension(leftFile.File);
        return new ComparedArgs(null, string.Empty, ComparisonLayout.Horizontal, new[]{leftFile, rightFile});
      }
      else {
        return base.CreateDefaultArgs();
      }
    }
  }
}
