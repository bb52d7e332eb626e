/*
 * Creates the editor host for one side of a file comparison by opening the file in a hidden Visual
 * Studio document window. CreateHost is the entry point: it rejects units that
 * VsDocumentUtils.CompareSingleFile refuses, replaces a blank file name with a new empty temporary
 * file, and then calls OpenEditor. OpenEditor reuses an already open document by opening a copy of
 * its view, or else opens the file through OpenAndGetWindowFrame. That method falls back from the
 * default editor to the text or XML editor and then to the binary editor, setting a language
 * service where it can. The static temp-file counter is shared by every instance and numbers the
 * titles of created temporary files.
 */
using System;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Devart.Shell.TextCompare;
using Devart.Shell.Utils;
using Devart.FileCompare;
using Devart.CodeCompare.Vs;
using Microsoft.VisualStudio;

/// <summary>
/// Used to create the host for compared documents.
/// </summary>
internal sealed class ComparableHostFactory : IComparableHostFactory
{
  // Stores the number of temp files.
  private static int tempFileCount = 0;

  /// <summary>
  /// Returns a hidden window frame for the file, or null when every open attempt fails or any
  /// exception is thrown. It first detects an already open document and tries to open a copy of it,
  /// otherwise opens the file fresh. It then sets the label and caption of the hierarchy item when
  /// the file is not part of a project.
  /// </summary>
  private IVsWindowFrame OpenEditor(IServiceProvider serviceProvider, string file, string title, string ext, bool createIfNotExists)
  {
    try
    {
      // Open the document
      IVsUIHierarchy hier;
      uint itemID;
      IVsWindowFrame windowFrame;
      IVsUIShellOpenDocument uishellOpenDocument;

      bool inProject = VsDocumentUtils.IsDocumentInProject(file);
      // Fills hier, itemID and windowFrame for an already open document. When the file is not
      // open, windowFrame comes back null and the fresh-open branch below runs.
      VsShellUtilities.IsDocumentOpen(serviceProvider, file, VSConstants.LOGVIEWID_Any, out hier, out itemID, out windowFrame);
      uishellOpenDocument = serviceProvider.GetService(typeof(SVsUIShellOpenDocument)) as IVsUIShellOpenDocument;
      if (windowFrame != null)
      {
        // CloseDocument returns a new copy of the view or null. On null the file is opened again
        // below; otherwise hier and itemID still refer to the original open item.
        windowFrame = CloseDocument(serviceProvider, uishellOpenDocument, file, windowFrame);
      }

      if (windowFrame == null)
      {
        OpenAndGetWindowFrame(uishellOpenDocument, file, ext, out hier, out itemID, out windowFrame);
      }
      // Edit label and caption are set only for files outside any project, and only when a
      // hierarchy item was obtained. The expanded flag is set only for temporary files created by
      // CreateHost.
      if (!inProject && hier != null)
      {
        if (createIfNotExists)
          VsDocumentUtils.SetItemExpandedChecked(hier, itemID, true, false);

        VsDocumentUtils.SetItemEditLabelChecked(hier, itemID, file, false);

        if (!string.IsNullOrEmpty(title))
        {
          VsDocumentUtils.SetItemCaptionChecked(hier, itemID, title, false);
        }
      }

      if (windowFrame != null)
      {
        // The frame is always returned hidden, so opening here never puts the document on screen
        // by itself.
        windowFrame.Hide();
      }

      return windowFrame;
    }
    catch (Exception e)
    {
      // Any failure is reported and turned into a null frame, which CreateHost passes on to
      // CompareEditorHost unchanged.
      VsOperationFailedProvider.HandleException(e);
      return null;
    }

  }

  /// <summary>
  /// Does not close the document. It switches the existing frame to the logical view registered for
  /// the file's extension; without a multi-view document it instead re-checks that the file is open
  /// in that view. If the frame then supports a new window, it opens a copy of the standard editor
  /// and returns it. It returns null when any step fails, so the caller opens the file afresh.
  /// </summary>
  private IVsWindowFrame CloseDocument(IServiceProvider serviceProvider, IVsUIShellOpenDocument uishellOpenDocument, string fileName, IVsWindowFrame windowFrame)
  {
    if (windowFrame == null)
    {
      return null;
    }
    IVsMultiViewDocumentView multiViewDocumentView;
    Guid logicalView = Guid.Empty;
    // The returned editor GUID is ignored here; only the logical view for the extension is used.
    VsLanguageServiceUtils.GetEditorInfo(System.IO.Path.GetExtension(fileName), out logicalView);
    multiViewDocumentView = VsDocumentUtils.GetDocView<IVsMultiViewDocumentView>(windowFrame);
    if (multiViewDocumentView != null)
    {
      if (!ErrorHandler.Succeeded(multiViewDocumentView.ActivateLogicalView(ref logicalView)))
        return null;
    }
    else
    {
      IVsUIHierarchy hier;
      uint itemID;
      // Looks the frame up again for the chosen logical view; its out value replaces the frame
      // passed in.
      if (!VsShellUtilities.IsDocumentOpen(serviceProvider, fileName, logicalView, out hier, out itemID, out windowFrame))
        return null;
    }

    if (VsDocumentUtils.SupportsNewWindow(windowFrame))
    {
      // open a copy
      if (ErrorHandler.Succeeded(uishellOpenDocument.OpenCopyOfStandardEditor(windowFrame, ref logicalView, out windowFrame)))
        return windowFrame;
    }
    return null;
  }

  /// <summary>
  /// Tries three editors in turn and returns true as soon as one yields a frame, and false only
  /// when all three fail. OpenEditor ignores the return value and relies on ppWindowFrame, which
  /// can be null even when true is returned (see the text branch).
  /// </summary>
  private bool OpenAndGetWindowFrame(IVsUIShellOpenDocument docShell, string fileName, string ext, out IVsUIHierarchy phierHier, out uint pitemid, out IVsWindowFrame ppWindowFrame)
  {
    if (string.IsNullOrEmpty(ext))
    {
      // Only a derived extension is lowercased; a caller-supplied ext is used as given. For
      // example, "Form.VB" with no ext gives ".vb".
      ext = System.IO.Path.GetExtension(fileName).ToLowerInvariant();
    }
    bool requestXMLLanguage = VsLanguageServiceUtils.ShouldSetXMLLanguage(ext);
    bool requestJSLanguage = VsLanguageServiceUtils.ShouldSetJSLanguage(ext);
    #region try open as default editor

    // c# documents opens in textview instead of codeview (2008) 
    // declare additional language exts for this factory
    if (ext != ".cs")
    {
      // The default-editor route is skipped for .cs and for unsupported extensions, which go
      // straight to the text or XML editor below.
      if (VsLanguageServiceUtils.IsDefaultEditorSupported(ext))
      {
        Guid editorGuid;
        Guid logicalView;
        editorGuid = VsLanguageServiceUtils.GetEditorInfo(ext, out logicalView);

        ppWindowFrame = VsDocumentUtils.OpenDocumentWithDefaultView(docShell, fileName, editorGuid, logicalView, ext, out phierHier, out pitemid);
        if (ppWindowFrame != null)
        {
          // For XML-language extensions the resolved replacement is applied only if it differs
          // from the file's own extension, because setLanguage stays false. For JS-language
          // extensions it is always applied. Otherwise ext is passed with setLanguage false, which
          // changes nothing unless ext differs from the file's extension.
          bool setLanguage = false;
          string languageExt = ext;
          if (requestXMLLanguage)
          {
            languageExt = ResourceStrings.ResolveString(-971275345);
          }
          else if (requestJSLanguage)
          {
            languageExt = ResourceStrings.ResolveString(-971273166);
            setLanguage = true;
          }

          SetDocumentLanguageService(ppWindowFrame, languageExt, fileName, setLanguage);
          return true;
        }
      }
    }
    #endregion

    // If this is an XML-based document, always use the XML editor
    bool openAsXmlFile = VsLanguageServiceUtils.ShouldBeOpenedWithXmlEditor(ext);

    // try open document as text
    ppWindowFrame = VsDocumentUtils.OpenDocumentWithDefaultView(docShell, fileName, openAsXmlFile ? VsLanguageServiceUtils.XmlEditorType : VsLanguageServiceUtils.TextEditorType,
      VSConstants.LOGVIEWID_Primary, ext, out phierHier, out pitemid);
    if (ppWindowFrame != null)
    {
      // Only the plain text editor gets a language service, and it is always applied (useExtension
      // true). An XML editor frame, or any other editor the shell chose, is kept only if
      // IsCompareFrameReady accepts it. Otherwise the frame is dropped but true is still returned,
      // so the binary editor is not tried.
      if (!openAsXmlFile && VsLanguageServiceUtils.IsTextEditor(ppWindowFrame))
      {
        SetDocumentLanguageService(ppWindowFrame, requestXMLLanguage ? ResourceStrings.ResolveString(-971275345) : ext, fileName, true);
      }
      else
      {
        // editor, may be, built-in
        if (!VsDocumentUtils.IsCompareFrameReady(ppWindowFrame))
          ppWindowFrame = null;
      }
      return true;
    }

    // try open document as binary
    ppWindowFrame = VsDocumentUtils.OpenDocumentWithDefaultView(docShell, fileName, VsLanguageServiceUtils.BinaryEditorType,
      VSConstants.LOGVIEWID_Primary, ext, out phierHier, out pitemid);
    // Last resort for files that no text editor could open.
    if (ppWindowFrame != null)
    {
      return true;
    }

    // unexpected result!
    return false;

  }

  /// <summary>
  /// With useExtension false, the call does nothing when the file's lowercased extension already
  /// equals ext, e.g. "Form.vb" with ".vb". Otherwise it looks up the language service for ext and
  /// applies it to the frame's text buffer. Frames without an IVsTextLines buffer are left
  /// unchanged.
  /// </summary>
  private void SetDocumentLanguageService(IVsWindowFrame windowFrame, string ext, string fileName, bool useExtension)
  {
    if (!useExtension && System.IO.Path.GetExtension(fileName).ToLowerInvariant() == ext)
    {
      return;
    }
    IVsTextLines textLines = VsDocumentUtils.GetFrameObject<IVsTextLines>(windowFrame);
    if (textLines != null)
    {
      Guid languageServiceID = VsLanguageServiceUtils.GetLanguageServiceGuidByExtension(ext, fileName);
      textLines.SetLanguageServiceID(ref languageServiceID);
    }
  }

  #region IComparableHostFactory Members

  /// <summary>
  /// Returns null without opening anything when CompareSingleFile rejects the file. A blank or
  /// whitespace-only file name means a new, empty document. An empty temporary file is then created
  /// and written back into compareUnit.ComparedFile.File, so the unit is modified in place.
  /// </summary>
  public IComparableHost CreateHost(IServiceProvider serviceProvider, Devart.FileCompare.FileCompareUnit compareUnit)
  {
    if (!VsDocumentUtils.CompareSingleFile(compareUnit.ComparedFile.File))
    {
      return null;
    }
    bool createIfNotExists = false;
    if (string.IsNullOrEmpty(compareUnit.ComparedFile.File.Trim()))
    {
      createIfNotExists = true;
      // A language extension already set on the unit wins; otherwise the last language chosen in
      // the user settings registry decides.
      if (string.IsNullOrEmpty(compareUnit.ComparedFile.LanguageExt))
      {
        string selectedLanguage = string.Empty;
        using (Microsoft.Win32.RegistryKey key = VsUtils.OpenUserSettingsRegistryKey("FileComparison"))
        {
          if (key != null)
          {
            object regLanguage = key.GetValue("LastSelectedLanguage");
            if (regLanguage != null)
            {
              selectedLanguage = regLanguage.ToString();
            }
          }
        }

        // Maps the stored name to an extension: "VisualBasic" to .vb and "PlainText" to .txt.
        // "CSharp", a missing key or value, or any other text all give .cs.
        switch (selectedLanguage)
        {
          case "VisualBasic":
            compareUnit.ComparedFile.LanguageExt = ".vb";
            break;
          case "CSharp":
            compareUnit.ComparedFile.LanguageExt = ".cs";
            break;
          case "PlainText":
            compareUnit.ComparedFile.LanguageExt = ".txt";
            break;
          default:
            compareUnit.ComparedFile.LanguageExt = ".cs";
            break;
        }
      }

      // Create a temporary file.
      string tempFile = System.IO.Path.GetTempFileName();
      // The unique name from GetTempFileName gets the language extension: a name ending in .tmp
      // ends in .vb instead, so the new document's file name matches its language.
      tempFile = System.IO.Path.ChangeExtension(tempFile, compareUnit.ComparedFile.LanguageExt);
      // Any existing file at the renamed path is replaced by a new empty one.
      if (System.IO.File.Exists(tempFile))
      {
        System.IO.File.Delete(tempFile);
      }
      System.IO.File.Create(tempFile).Close();

      // The counter only grows during the session, so the third temporary file created gets 3 in
      // its default title.
      tempFileCount++;
      compareUnit.ComparedFile.File = tempFile;
      // A title already on the unit is kept; only untitled documents get the numbered one.
      if (string.IsNullOrEmpty(compareUnit.ComparedFile.Title))
      {
        compareUnit.ComparedFile.Title = String.Format(ResourceStrings.ResolveString(-971273030), tempFileCount);
      }
    }

    IComparableHost result;
    // With per-monitor DPI awareness on, the editor is opened inside a system-aware DPI scope that
    // ends when the using block is left; otherwise it is opened directly. Both branches build the
    // same host.
    if (Microsoft.VisualStudio.Utilities.DpiAwareness.IsPerMonitorAwarenessEnabled)
    {
      using (Microsoft.VisualStudio.Utilities.DpiAwareness.EnterDpiScope(Microsoft.VisualStudio.Utilities.DpiAwarenessContext.SystemAware))
      {
        result = new CompareEditorHost(OpenEditor(serviceProvider, compareUnit.ComparedFile.File, compareUnit.ComparedFile.Title, compareUnit.ComparedFile.LanguageExt,createIfNotExists), compareUnit);
      }
    }
    else
    {
      return new CompareEditorHost(OpenEditor(serviceProvider, compareUnit.ComparedFile.File, compareUnit.ComparedFile.Title, compareUnit.ComparedFile.LanguageExt, createIfNotExists), compareUnit);
    }
    return result;
  }
  #endregion
}
