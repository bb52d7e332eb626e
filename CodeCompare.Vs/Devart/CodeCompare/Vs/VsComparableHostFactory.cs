/*
 * Turns a file-compare unit into a host backed by a Visual Studio document window. CreateHost
 * first prepares the compared file. When the path is blank, it creates an empty temp file whose
 * extension comes from the unit's LanguageExt, or otherwise from the user's preferred new-project
 * language, and it gives the file an "UntitledN" title. OpenFrame then looks for the document
 * among the open ones; if it is open, it opens a copy of its editor, and otherwise it creates a
 * new document through CreateNewDocument. CreateNewDocument tries the default editor, then the XML
 * or text editor, then the binary editor. UpdateLanguageService adjusts the text buffer's language
 * along the way. The frame is returned hidden, and any failure is reported and yields a null
 * frame, which CreateHost still wraps together with the unit.
 */
using System;
using System.IO;
using Devart.Shell.TextCompare;
using Microsoft.Win32;
using Devart.FileCompare;
using Devart.CodeCompare;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using Marshal = System.Runtime.InteropServices.Marshal;
using Microsoft.VisualStudio.Utilities;

namespace Devart.CodeCompare.Vs
{
  internal class VsComparableHostFactory : IComparableHostFactory
  {
    /// <summary>
    /// Static, so it is shared by every factory instance and is never reset; it feeds the number in
    /// the "UntitledN" titles.
    /// </summary>
    private static int captionCounter = 0;

    #region private functions

    /// <summary>
    /// Returns a hidden frame for filePath, or null on failure. A frame from an open document is
    /// cloned first, and a new document is created when no clone results.
    /// </summary>
    private Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame OpenFrame(IServiceProvider serviceProvider, string filePath, string title, string languageExt, bool isNew)
    {
      try
      {
        
        // Captured before any window is created. The new-item flag, the name and the caption below
        // are set only when the document was not reported as existing at this point.
        bool opened = VsDocumentUtils.IsDocumentExists(filePath);
        IVsUIHierarchy pUIHier;
        uint itemID;
        IVsWindowFrame docFrame;
        // Fills pUIHier, itemID and docFrame for any logical view. If the clone below fails,
        // CreateNewDocument overwrites all three.
        VsShellUtilities.IsDocumentOpen(serviceProvider, filePath, VSConstants.LOGVIEWID_Any, out pUIHier, out itemID, out docFrame);

        IVsUIShellOpenDocument shellOpenDoc = serviceProvider.GetService(typeof(SVsUIShellOpenDocument)) as IVsUIShellOpenDocument;

        if (docFrame != null)
        {
          docFrame = CloneFrame(serviceProvider, shellOpenDoc, filePath, docFrame);
        }

        if (docFrame == null)  // create new window
          CreateNewDocument(shellOpenDoc, filePath, languageExt, out pUIHier, out itemID, out docFrame);

        if (!opened && pUIHier != null)
        {
          if (isNew)
            VsDocumentUtils.SetUIHierarchyIsNewUnsavedItem(pUIHier, itemID, true, false);

          VsDocumentUtils.SetUIHierarchyName(pUIHier, itemID, filePath, false);

          if (!string.IsNullOrEmpty(title))
            VsDocumentUtils.SetUIHierarchyCaption(pUIHier, itemID, title, false);
        }

        // The frame is hidden before it is returned; showing it is left to the caller.
        if (docFrame != null)
          docFrame.Hide();
        return docFrame;
      }
      catch (Exception e)
      {
        // Any exception is reported through VsOperationFailedProvider and produces a null frame
        // instead of propagating to CreateHost.
        VsOperationFailedProvider.HandleException(e);
        return null;
      }
    }

    /// <summary>
    /// Opens a second editor on the same document as docFrame. It returns null when the logical
    /// view cannot be activated, when the document is not open in that view, or when copying is
    /// unsupported or fails.
    /// </summary>
    private IVsWindowFrame CloneFrame(IServiceProvider serviceProvider, IVsUIShellOpenDocument shellOpenDoc, string filePath, IVsWindowFrame docFrame)
    {
      if (docFrame == null)
        return null;

      //if the frame is TE frame the needLogicalView is equal primary view. If the shown view is in the frame is binary view like designer the need logical view is equal to the binary view.
      Guid needLogicalView = Guid.Empty;
      // Only the logical view for the file's extension is used here; the editor GUID that
      // GetEditorInfo returns is ignored.
      VsLanguageServiceUtils.GetEditorInfo(Path.GetExtension(filePath), out needLogicalView);
      IVsMultiViewDocumentView view = VsDocumentUtils.GetDocumentView<IVsMultiViewDocumentView>(docFrame);
      IVsUIHierarchy hierer;
      uint id;

      // A multi-view frame is switched to the needed logical view before it is copied. Without
      // such a view, docFrame is looked up again for that specific view and replaced by the
      // result.
      if (view != null)
      {
        if (ErrorHandler.Failed(view.ActivateLogicalView(ref needLogicalView)))
          return null;
      }
      else
        // if view == null try to open document with same hierarchy and id as in diff. BinaryEditor and others (like Designer) use it 
        if (!VsShellUtilities.IsDocumentOpen(serviceProvider, filePath, needLogicalView, out hierer, out id, out docFrame))
        return null;

      IVsWindowFrame windowFrame;
      // Copying is attempted only when the frame supports it; otherwise the caller falls back to
      // creating a new document.
      if (VsDocumentUtils.IsCloneOperationSupported(docFrame) &&
        ErrorHandler.Succeeded(shellOpenDoc.OpenCopyOfStandardEditor(docFrame, ref needLogicalView, out windowFrame)))
        return windowFrame;
      return null;
    }

    /// <summary>
    /// Tries three editors in order and returns true when one produced a frame. When the text or
    /// XML editor opens a frame that is neither a text editor nor a supported frame, it still
    /// returns true but leaves docFrame null, and the binary editor is not tried.
    /// </summary>
    private bool CreateNewDocument(IVsUIShellOpenDocument shellOpenDoc, string filePath, string languageExt, out IVsUIHierarchy pUIHier, out uint itemID, out IVsWindowFrame docFrame)
    {
      // Without an explicit language, the file's own extension is used in lower case; for example,
      // "Foo.CS" gives ".cs".
      if (string.IsNullOrEmpty(languageExt))
        languageExt = Path.GetExtension(filePath).ToLowerInvariant();
      Guid logicalView;

      // Both flags are computed from the final extension, before any editor is chosen.
      bool shouldSetXmlLanguage = VsLanguageServiceUtils.ShouldSetXMLLanguage(languageExt);
      bool shouldSetJsLanguage = VsLanguageServiceUtils.ShouldSetJSLanguage(languageExt);

      // ".xml" always skips the default-editor path and goes to the XML or text editor fallback
      // below.
      if ((languageExt != ".xml") && VsLanguageServiceUtils.IsDefaultEditorSupported(languageExt))
      {
        Guid editor = VsLanguageServiceUtils.GetEditorInfo(languageExt, out logicalView);
        
        docFrame = VsDocumentUtils.CreateNewDocument(shellOpenDoc, filePath, editor, logicalView, languageExt, out pUIHier, out itemID);
        if (docFrame != null)
        {
          bool forceLanguage = false;
          string languageExtToSet = languageExt;
          // The XML language takes precedence over JS, and only the JS case forces the change even
          // when the extension already matches.
          if (shouldSetXmlLanguage)
            languageExtToSet = ".xml";
          else if (shouldSetJsLanguage)
          {
            languageExtToSet = ".js";
            forceLanguage = true;
          }
          UpdateLanguageService(docFrame, languageExtToSet, filePath, forceLanguage);
          return true;
        }
      }

      // fallback to other editors
      bool useXmlEditor = VsLanguageServiceUtils.ShouldBeOpenedWithXmlEditor(languageExt);
      // The primary logical view is used with either the XML editor or the plain text editor,
      // depending on ShouldBeOpenedWithXmlEditor.
      docFrame = VsDocumentUtils.CreateNewDocument(shellOpenDoc, filePath,
        useXmlEditor ? VsLanguageServiceUtils.XmlEditorType : VsLanguageServiceUtils.TextEditorType,
        VSConstants.LOGVIEWID_Primary, languageExt, out pUIHier, out itemID);
      if (docFrame != null)
      {
        // manage language for text files
        if (!useXmlEditor && VsLanguageServiceUtils.IsTextEditor(docFrame))
          UpdateLanguageService(docFrame, shouldSetXmlLanguage ? ".xml" : languageExt, filePath, true);
        else if (!VsDocumentUtils.IsFrameSupported(docFrame))
          docFrame = null;
        return true;
      }

      // fallback to binary editor
      docFrame = VsDocumentUtils.CreateNewDocument(shellOpenDoc, filePath,
        VsLanguageServiceUtils.BinaryEditorType, VSConstants.LOGVIEWID_Primary,
        languageExt, out pUIHier, out itemID);
      // The binary editor is the last resort; false means all three attempts gave no frame and
      // docFrame is null.
      if (docFrame != null)
        return true;

      return false;
    }

    /// <summary>
    /// Points the text buffer of docFrame at the language service registered for languageExt.
    /// </summary>
    private void UpdateLanguageService(IVsWindowFrame docFrame, string languageExt, string filePath, bool force)
    {
      // Without force, nothing changes when the file already carries the target extension; for
      // example, "a.xml" with ".xml" is skipped.
      if (!force && Path.GetExtension(filePath).ToLowerInvariant() == languageExt)
        return;

      // Frames whose document data is not an IVsTextLines buffer, such as binary or designer
      // editors, are left unchanged.
      IVsTextLines textLines = VsDocumentUtils.GetDocumentData<IVsTextLines>(docFrame);
      if (textLines != null)
      {
        Guid langID = VsLanguageServiceUtils.GetLanguageServiceGuidByExtension(languageExt, filePath);
        textLines.SetLanguageServiceID(ref langID);
      }
    }
    #endregion

    #region IComparableHostFactory Members

    /// <summary>
    /// Returns null only when validation fails. Otherwise it always returns a host, even if
    /// OpenFrame yielded null.
    /// </summary>
    public IComparableHost CreateHost(IServiceProvider serviceProvider, FileCompareUnit unit)
    {
      if (!VsDocumentUtils.ValidateFilesBeforeCompare(unit.ComparedFile.File))
        return null;


      bool isNew = false;
      // A path made only of whitespace counts as blank and leads to a new untitled file.
      if (string.IsNullOrEmpty(unit.ComparedFile.File.Trim()))
      {
        isNew = true;

        // create file in temp folder
        if (string.IsNullOrEmpty(unit.ComparedFile.LanguageExt))
        {
          string language = string.Empty;
          // Reads the preferred new-project language from the user settings key "General". A
          // missing key or value leaves the language empty, which maps to ".txt".
          using (RegistryKey generalKey = VsUtils.OpenUserSettingsRegistryKey("General"))
          {
            if (generalKey != null)
            {
              object value = generalKey.GetValue("NewProjectDialogPreferredLanguage");
              if (value != null)
                language = value.ToString();
            }
          }

          // "VC#" maps to ".cs", "VB" to ".vb" and "VC++" to ".cpp"; any other value gives ".txt".
          switch (language)
          {
            case "VC#":
              unit.ComparedFile.LanguageExt = ".cs";
              break;
            case "VB":
              unit.ComparedFile.LanguageExt = ".vb";
              break;
            case "VC++":
              unit.ComparedFile.LanguageExt = ".cpp";
              break;
            default:
              unit.ComparedFile.LanguageExt = ".txt";
              break;
          }
        }

        // GetTempFileName creates a uniquely named file, and ChangeExtension turns that name into
        // a sibling path; for example, "tmpAB12.tmp" becomes "tmpAB12.cs". Any file already at
        // that path is deleted, and an empty one is created in its place.
        string tmpfilename = Path.GetTempFileName();
        tmpfilename = Path.ChangeExtension(tmpfilename, unit.ComparedFile.LanguageExt);
        if (File.Exists(tmpfilename))
          File.Delete(tmpfilename);

        File.Create(tmpfilename).Close();
        // Incremented for every untitled file, even when a title is already set, so the generated
        // numbers can skip. The first generated title is "Untitled1".
        captionCounter++;
        unit.ComparedFile.File = tmpfilename;

        if (string.IsNullOrEmpty(unit.ComparedFile.Title))
          unit.ComparedFile.Title = string.Format("Untitled{0}", captionCounter);
      }

      // Under per-monitor DPI awareness, the frame is opened inside a system-aware DPI scope,
      // which ends after the host is constructed; the other branch does the same without the
      // scope.
      if (DpiAwareness.IsPerMonitorAwarenessEnabled)
      {
        using (DpiAwareness.EnterDpiScope(DpiAwarenessContext.SystemAware))
        {
          return new VsComparableHost(OpenFrame(serviceProvider, unit.ComparedFile.File, unit.ComparedFile.Title, unit.ComparedFile.LanguageExt, isNew), unit);
        }
      }

      return new VsComparableHost(OpenFrame(serviceProvider, unit.ComparedFile.File, unit.ComparedFile.Title, unit.ComparedFile.LanguageExt, isNew), unit);
    }

    #endregion
  }
}
