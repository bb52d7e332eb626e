/*
 * Wraps Visual Studio shell calls for finding, inspecting, reopening and closing document window
 * frames, mainly for the compare editors. Most lookups start from a file path and resolve it to an
 * open IVsWindowFrame through VsShellUtilities.IsDocumentOpen. They then read or write frame and
 * hierarchy properties through a few private helpers, which either throw or return null, false or
 * Guid.Empty depending on an isThrowException flag. Enumeration of the running document table
 * drives the searches for open comparison panes and the bulk close and save operations. Initialize
 * must be called with a service provider first, because every method that resolves documents or
 * services reads the static provider it stores. ValidateFilesBeforeCompare ties these together: it
 * checks the paths, then closes frames holding the files and records them in BorrowedFramesService
 * so they can be reopened.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EnvDTE;
using Devart.CodeCompare.Vs;
using Devart.Common;
using Devart.FileCompare;
using Devart.Shell.Compare;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using ErrorHandler = Microsoft.VisualStudio.ErrorHandler;
using System.IO;
using System.Reflection;
using System.Linq;

namespace Devart.CodeCompare.Vs {
  internal static class VsDocumentUtils {
    /// <summary>
    /// Read by every member that resolves documents or shell services; it stays null until
    /// Initialize assigns it.
    /// </summary>
    private static System.IServiceProvider serviceProvider;

    public static Document ActiveDocument {
      get {
        // Stays null when there is no DTE object or when reading its active document throws one of
        // the two caught exceptions; any other exception propagates.
        Document activeDocument = null;
        try {
          if (VsUtils.DTE != null)
            activeDocument = VsUtils.DTE.ActiveDocument;
        }
        catch (ArgumentException) {
          //VsX may be exiting now
        }
        catch (COMException) {
          //VsX may be exiting now
        }
        return activeDocument;
      }
    }

    public static IVsWindowFrame FrameOfActiveDocument {
      get {
        // Resolves the frame by the document's full path, so the result is null when the shell
        // does not report that path as open.
        if (ActiveDocument != null)
          return GetDocumentFrame(ActiveDocument.FullName);
        return null;
      }
    }

    #region Util Methods

    public static void Initialize(System.IServiceProvider serviceProvider) {
      VsDocumentUtils.serviceProvider = serviceProvider;
    }

    /// <summary>
    /// Returns the frame only when ObtainDocumentInfo finds the file open in any logical view; the
    /// hierarchy and item id it also produces are discarded.
    /// </summary>
    public static IVsWindowFrame GetDocumentFrame(string fileName) {
      IVsWindowFrame docFrame;

      IVsUIHierarchy pUIHier;
      uint itemID;

      if (ObtainDocumentInfo(fileName, out docFrame, out pUIHier, out itemID))
        return docFrame;

      return null;
    }

    public static string GetDocumentMoniker(string fileName) {
      return GetDocumentMoniker(GetDocumentFrame(fileName));
    }

    public static string GetDocumentMoniker(IVsWindowFrame docFrame) {
      // A failed or missing read comes back from GetFrameProperty as null and is turned into an
      // empty string here, so callers test with string.IsNullOrEmpty rather than for null.
      return GetFrameProperty(docFrame, (int)__VSFPROPID.VSFPROPID_pszMkDocument, false) as string ?? string.Empty;
    }

    public static string GetDocumentCaption(string fileName) {
      return GetDocumentCaption(GetDocumentFrame(fileName));
    }

    public static string GetDocumentCaption(IVsWindowFrame docFrame) {
      // Trailing asterisks are trimmed, e.g. "Form1.cs*" becomes "Form1.cs" and "a**" becomes "a";
      // a failed read gives an empty string.
      return ((GetFrameProperty(docFrame, (int)__VSFPROPID.VSFPROPID_Caption, false) as string) ?? string.Empty).TrimEnd('*');
    }

    public static IType GetDocumentView<IType>(IVsWindowFrame docFrame) where IType : class
    {
      return GetDocumentView<IType>(docFrame, false);
    }

    public static IType GetDocumentView<IType>(IVsWindowFrame docFrame, bool isThrowException) where IType : class
    {
      // The DocView object is cast with as, so a view of another type yields null just as a failed
      // read does; isThrowException makes only a null frame or a failing call throw, never a type
      // mismatch.
      return GetFrameProperty(docFrame, (int)__VSFPROPID.VSFPROPID_DocView, isThrowException) as IType;
    }

    public static IType GetDocumentData<IType>(IVsWindowFrame docFrame) where IType : class
    {
      return GetDocumentData<IType>(docFrame, false);
    }

    public static IType GetDocumentData<IType>(IVsWindowFrame docFrame, bool isThrowException) where IType : class
    {
      return GetFrameProperty(docFrame, (int)__VSFPROPID.VSFPROPID_DocData, isThrowException) as IType;
    }

    public static Guid GetDocumentEditorTypeGuid(IVsWindowFrame docFrame) {
      return GetDocumentEditorTypeGuid(docFrame, false);
    }

    public static string GetDocumentPhysicalView(IVsWindowFrame docFrame){
      // A null frame gives null here without reaching GetFrameProperty.
      return docFrame == null ? null : GetFrameProperty(docFrame, (int)__VSFPROPID.VSFPROPID_pszPhysicalView, false) as string;
    }

    public static Guid GetDocumentEditorTypeGuid(IVsWindowFrame docFrame, bool checkDocData) {
      if (docFrame == null)
        return Guid.Empty;

      // GetFrameGuidPropetry reports Guid.Empty when the read fails, and that empty value is what
      // triggers the DocData fallback below.
      Guid ret = GetFrameGuidPropetry(docFrame, (int)__VSFPROPID.VSFPROPID_guidEditorType);

      // Only when asked, an empty editor guid is replaced by the one the document data reports
      // through IVsPersistDocData; that call's HRESULT is not checked, so ret holds whatever it
      // writes.
      if ((ret == Guid.Empty) && checkDocData) {
        IVsPersistDocData persistDocData = GetDocumentData<IVsPersistDocData>(docFrame);
        if (persistDocData != null)
          persistDocData.GetGuidEditorType(out ret);
      }

      return ret;
    }

    public static IVsPersistHierarchyItem GetDocumentHierarchyItem(IVsWindowFrame docFrame) {
      return GetDocumentHierarchyItem(docFrame, false);
    }

    public static IVsPersistHierarchyItem GetDocumentHierarchyItem(IVsWindowFrame docFrame, bool isThrowException) {
      return GetFrameProperty(docFrame, (int)__VSFPROPID.VSFPROPID_Hierarchy, isThrowException) as IVsPersistHierarchyItem;
    }

    public static int GetDocumentItemID(IVsWindowFrame docFrame) {
      return GetDocumentItemID(docFrame, false);
    }

    public static int GetDocumentItemID(IVsWindowFrame docFrame, bool isThrowException) {
      // Convert.ToInt32 turns the null from a failed, non-throwing read into 0, so 0 doubles as
      // the value for "not found".
      return Convert.ToInt32(GetFrameProperty(docFrame, (int)__VSFPROPID.VSFPROPID_ItemID, isThrowException));
    }

    public static IVsWindowFrame GetDocumentParentFrame(IVsWindowFrame docFrame) {
      // A zero parent window handle counts as having no parent, so the ParentFrame property is
      // read only for frames hosted inside another window.
      if (docFrame == null || GetDocumentParentHwnd(docFrame) == IntPtr.Zero)
        return null;

      return GetFrameProperty(docFrame, (int)__VSFPROPID2.VSFPROPID_ParentFrame, false) as IVsWindowFrame;
    }

    public static IntPtr GetDocumentParentHwnd(IVsWindowFrame docFrame) {
      if (docFrame != null)
        return new IntPtr(Convert.ToInt32(GetFrameProperty(docFrame, (int)__VSFPROPID2.VSFPROPID_ParentHwnd, false)));

      return IntPtr.Zero;
    }

    public static IVsCodeWindow GetCodeWindow(IVsWindowFrame docFrame) {
      // Tries the frame's DocView first and otherwise queries the view for the interface. A null
      // frame gets past the first step but makes GetInterfaceByGuid throw ArgumentNullException.
      var codeWindow = GetDocumentView<IVsCodeWindow>(docFrame);
      if (null != codeWindow)
        return codeWindow;
      else
        return GetInterfaceByGuid<IVsCodeWindow>(docFrame);
    }

    /// <summary>
    /// Tries three sources in turn and returns the first text buffer found: the DocData object, the
    /// view queried for IVsTextLines, and the buffer of the code window from GetCodeWindow.
    /// </summary>
    public static IVsTextLines GetTextBuffer(IVsWindowFrame docFrame) {
      var textLines = GetDocumentData<IVsTextLines>(docFrame);
      if (null != textLines)
        return textLines;
      else {
        textLines = GetInterfaceByGuid<IVsTextLines>(docFrame);
        if (textLines != null)
          return textLines;
        else {
          var codeWindow = GetCodeWindow(docFrame);
          if (codeWindow != null && ErrorHandler.Succeeded(codeWindow.GetBuffer(out textLines)))
            return textLines;
        }
      }
      return null;
    }

    public static IVsTextView GetTextView(IVsWindowFrame docFrame) {
      // Queries the view first, then falls back to the code window's primary view; as in
      // GetCodeWindow, a null frame throws from GetInterfaceByGuid.
      var textView = GetInterfaceByGuid<IVsTextView>(docFrame);
      if (null != textView)
        return textView;
      else {
        var codeWindow = GetCodeWindow(docFrame);
        if (codeWindow != null && ErrorHandler.Succeeded(codeWindow.GetPrimaryView(out textView)))
          return textView;
      }
      return null;
    }

    public static bool SetDocumentParentFrame(IVsWindowFrame childFrame, IVsWindowFrame parentFrame) {
      return SetDocumentParentFrame(childFrame, parentFrame, false);
    }

    public static bool SetDocumentParentFrame(IVsWindowFrame childFrame, IVsWindowFrame parentFrame, bool isThrowException) {
      // A null childFrame throws whatever isThrowException is, because SetFrameProperty checks for
      // null before anything else.
      return SetFrameProperty(childFrame, (int)__VSFPROPID2.VSFPROPID_ParentFrame, parentFrame, isThrowException);
    }

    public static bool SetDocumentParentHwnd(IVsWindowFrame childFrame, IntPtr hwnd) {
      return SetDocumentParentHwnd(childFrame, hwnd, false);
    }

    public static bool SetDocumentParentHwnd(IVsWindowFrame childFrame, IntPtr hwnd, bool isThrowException) {
      return SetFrameProperty(childFrame, (int)__VSFPROPID2.VSFPROPID_ParentHwnd, hwnd, isThrowException);
    }

    public static Guid GetDocumentParentKeyBindings(IVsWindowFrame childFrame) {
      Guid frameContext;
      childFrame.GetGuidProperty((int)__VSFPROPID.VSFPROPID_InheritKeyBindings, out frameContext);
      return frameContext;
    }

    public static bool SetDocumentParentKeyBindings(IVsWindowFrame childFrame, Guid context) {
      // Only an exact S_OK counts as success, so another success code such as S_FALSE also yields
      // false.
      return (childFrame.SetGuidProperty((int)__VSFPROPID.VSFPROPID_InheritKeyBindings, ref context) == VSConstants.S_OK);
    }

    public static bool SetDocumentViewHelper(IVsWindowFrame docFrame, object viewHelper) {
      return SetDocumentViewHelper(docFrame, viewHelper, false);
    }

    public static bool SetDocumentViewHelper(IVsWindowFrame docFrame, object viewHelper, bool isThrowException) {
      return SetFrameProperty(docFrame, (int)__VSFPROPID.VSFPROPID_ViewHelper, viewHelper, isThrowException);
    }

    public static void SetFileIsNewUnsavedItem(string fileName, bool isNewFile) {
      IVsUIHierarchy pUIHier;
      uint itemID;

      // Does nothing when the file is not open in a frame, because ObtainUIHierarchyInfo reports
      // false in that case.
      if (ObtainUIHierarchyInfo(fileName, out pUIHier, out itemID))
        SetUIHierarchyIsNewUnsavedItem(pUIHier, itemID, isNewFile);
    }

    public static bool SetUIHierarchyIsNewUnsavedItem(IVsUIHierarchy pUIHier, uint itemID, bool isNew) {
      return SetUIHierarchyIsNewUnsavedItem(pUIHier, itemID, isNew, false);
    }

    public static bool SetUIHierarchyIsNewUnsavedItem(IVsUIHierarchy pUIHier, uint itemID, bool isNew, bool isThrowException) {
      return SetUIHierarchyProperty(pUIHier, itemID, (int)__VSHPROPID.VSHPROPID_IsNewUnsavedItem, isNew, isThrowException);
    }

    public static bool SetUIHierarchyName(IVsUIHierarchy pUIHier, uint itemID, string name) {
      return SetUIHierarchyName(pUIHier, itemID, name, false);
    }

    public static bool SetUIHierarchyName(IVsUIHierarchy pUIHier, uint itemID, string name, bool isThrowException) {
      return SetUIHierarchyProperty(pUIHier, itemID, (int)__VSHPROPID.VSHPROPID_SaveName, name, isThrowException);
    }

    public static bool SetUIHierarchyCaption(IVsUIHierarchy pUIHier, uint itemID, string caption) {
      return SetUIHierarchyCaption(pUIHier, itemID, caption, false);
    }

    public static bool SetUIHierarchyCaption(IVsUIHierarchy pUIHier, uint itemID, string caption, bool isThrowException) {
      return SetUIHierarchyProperty(pUIHier, itemID, (int)__VSHPROPID.VSHPROPID_Caption, caption, isThrowException);
    }

    public static bool SetUIHierarchyCaption(IVsWindowFrame docFrame, string caption, bool isThrowException) {
      IVsUIHierarchy pUIHier;
      uint itemID;

      // The frame's moniker is resolved back to its hierarchy item; an empty moniker or a document
      // with no open frame short-circuits to false before any caption is written.
      return ObtainUIHierarchyInfo(GetDocumentMoniker(docFrame), out pUIHier, out itemID) && SetUIHierarchyCaption(pUIHier, itemID, caption, isThrowException);
    }

    public static bool SetUIHierarchyOnlyItemCaptionShowing(IVsUIHierarchy pUIHier, uint itemID, bool value) {
      return SetUIHierarchyOnlyItemCaptionShowing(pUIHier, itemID, value, false);
    }

    public static bool SetUIHierarchyOnlyItemCaptionShowing(IVsUIHierarchy pUIHier, uint itemID, bool value, bool isThrowException) {
      return SetUIHierarchyProperty(pUIHier, itemID, (int)__VSHPROPID.VSHPROPID_ShowOnlyItemCaption, value, isThrowException);
    }

    /// <summary>
    /// Writes text into a native OLECMDTEXT block from a command status query, but only when the
    /// name was requested and the buffer has room for more than the terminator.
    /// </summary>
    public static void SetVsCommandText(string text, ref IntPtr pCmdText) {
      if (pCmdText == IntPtr.Zero || string.IsNullOrEmpty(text))
        return;
      OLECMDTEXT vsCmdText = (OLECMDTEXT)Marshal.PtrToStructure(pCmdText, typeof(OLECMDTEXT));

      if (vsCmdText.cmdtextf == (uint)OLECMDTEXTF.OLECMDTEXTF_NAME) {
        if (vsCmdText.cwBuf > 1) {
          char[] vsBuffer = text.ToCharArray();
          // The array grows by one slot, which starts as '\0' and serves as the terminating null
          // character.
          Array.Resize(ref vsBuffer, vsBuffer.Length + 1);
          // Field offsets give the addresses of the rgwz characters and the cwActual count inside
          // the caller's memory, so the text goes there directly rather than into the marshalled
          // copy.
          IntPtr vsBufferPtr = (IntPtr)((long)(IntPtr)pCmdText + (long)(IntPtr)Marshal.OffsetOf(typeof(OLECMDTEXT), "rgwz"));
          IntPtr vsActualPtr = (IntPtr)((long)(IntPtr)pCmdText + (long)(IntPtr)Marshal.OffsetOf(typeof(OLECMDTEXT), "cwActual"));

          // Truncates to the caller's capacity and always ends with a null. For example, "Compare"
          // gives an 8-char array. With cwBuf 5 the size is 5, index 4 becomes '\0', and "Comp"
          // plus the null is copied with cwActual 5. With cwBuf 100 the size is 8 and the whole
          // text is copied.
          int vsBufferSize = (int)Math.Min(vsCmdText.cwBuf, vsBuffer.Length);
          vsBuffer[vsBufferSize - 1] = '\0';
          Marshal.Copy(vsBuffer, 0, vsBufferPtr, vsBufferSize);
          Marshal.WriteInt32(vsActualPtr, vsBufferSize);
        }
      }
    }

    public static bool ValidateFilesBeforeCompare(string fileName) {
      // Wraps a single path so that it goes through the same checks as a list.
      ComparedFile comparedFile = new ComparedFile(fileName, string.Empty, string.Empty, ComparedItemType.File, false);
      return ValidateFilesBeforeCompare(comparedFile);
    }
  
    public static bool ValidateFilesBeforeCompare(params ComparedFile[] files) {
      // A null or empty array throws, but entries whose File is null or empty are dropped; if none
      // remain, validation passes with nothing checked.
      if (files == null || files.Length == 0)
        throw new ArgumentException("files");

      List<ComparedFile> comparedFiles = new List<ComparedFile>(files.Length);
      foreach (ComparedFile comparedItem in files) {
        if (!string.IsNullOrEmpty(comparedItem.File))
          comparedFiles.Add(comparedItem);
      }
      if (comparedFiles.Count == 0)
        return true;

      string errorMessage;
      // Each later failure shows its message through this service and stops at the first problem
      // found, so the user sees at most one message.
      IMessageService messageService = serviceProvider.GetService(typeof(IMessageService)) as IMessageService;

      foreach (ComparedFile vsFile in comparedFiles) {
        // Path validity is checked for all files before duplicates, and duplicates before
        // accessibility.
        if (!CheckForValidFilePath(vsFile.File, out errorMessage)) {
          messageService.ShowMessage(errorMessage, MessageBoxIcon.Error);
          return false;
        }
      }

      // Pairwise comparison with PathHelper.PathsAreEqual, so two spellings it treats as the same
      // path count as a duplicate; three files are compared as pairs (0,1), (0,2) and (1,2).
      for (int i = 0; i < comparedFiles.Count; i++) {
        for (int j = (i + 1); j < comparedFiles.Count; j++) {
          if (PathHelper.PathsAreEqual(comparedFiles[i].File, comparedFiles[j].File)) {
            messageService.ShowMessage(
              string.Format("'{0}' file was specified multiple times.", Path.GetFileName(comparedFiles[i].File)), MessageBoxIcon.Exclamation);
            return false;
          }
        }
      }

      foreach (ComparedFile comparedItem in comparedFiles) {
        if (!VsUtils.IsDocumentAccessible(serviceProvider.GetService(typeof(SVsSolution)) as IVsSolution2, comparedItem.File)) {
          messageService.ShowMessage(
            string.Format("'{0}' file is not accessible.", Path.GetFileName(comparedItem.File)), MessageBoxIcon.Exclamation);
          return false;
        }
      }

      // First pass closes comparison windows that already show one of the files, prompting to
      // save; if any such frame is still open afterwards, validation fails.
      for (int i = 0; i < comparedFiles.Count; i++) {
        IVsWindowFrame frame = GetFrameNeededToClose(comparedFiles[i].File);
        
        if (frame != null && IsFileCompareWindowPane(frame)) { //comparison document is already opened
          if (!CloseFrame(frame))
            return false;
        }
      }

      for (int i = 0; i < comparedFiles.Count; i++) {
        IVsWindowFrame frame = GetFrameNeededToClose(comparedFiles[i].File);
        if (frame != null) {
          if (IsFileCompareWindowPane(frame)) //action can't be performed useless loose of previous comparison results
            return false;

          FrameInfo frameInfo = CloseFrame(frame, comparedFiles[i]); //try  to close frame that contains document to compare
          // A non-null FrameInfo means the frame closed and records its path, editor and view;
          // CloseFrame may also have rewritten comparedFiles[i].File after a Save As.
          if (frameInfo != null)
            BorrowedFramesService.Push(frameInfo);
          else {
            // After a failed close, every FrameInfo held by BorrowedFramesService is popped and
            // reopened before returning false; errors while reopening are reported to
            // VsOperationFailedProvider instead of being thrown.
            try {
              foreach (FrameInfo info in BorrowedFramesService.PopAll()) {
                CreateNewDocument(info);
              }
            }
            catch (Exception ex) {
              VsOperationFailedProvider.HandleException("ValidateFilesBeforeCompare", ex);
            }
            return false;
          }
        }
      }
      // On success the closed frames stay recorded in BorrowedFramesService; nothing in this
      // method reopens them.
      return true;
    }

    public static bool IsCloneOperationSupported(IVsWindowFrame docFrame) {
      if (VsLanguageServiceUtils.IsNewWindowSupported(docFrame))
        return true;
      return false;
    }    
    #endregion

    #region IsXXX methods
    public static bool IsOpenedFileNew(string fileName) {
      IVsUIHierarchy pUIHier;
      uint itemID;

      // True only when the file is open, has a hierarchy, and the hierarchy reports the property
      // as the boolean true; a missing or non-bool value counts as false.
      if (ObtainUIHierarchyInfo(fileName, out pUIHier, out itemID) && pUIHier != null) {
        object isNew = GetUIHierarchyProperty(pUIHier, itemID, (int)__VSHPROPID.VSHPROPID_IsNewUnsavedItem);
        return (isNew is bool) && ((bool)isNew);
      }
      return false;
    }

    public static bool IsDocumentExists(string moniker) {
      IVsUIShellOpenDocument uiShellOpenDocument = serviceProvider.GetService(typeof(SVsUIShellOpenDocument)) as IVsUIShellOpenDocument;
      // Returns whether the shell places the moniker in a project; a failing HRESULT throws rather
      // than returning false.
      ErrorHandler.ThrowOnFailure(uiShellOpenDocument.IsDocumentInAProject(moniker, out IVsUIHierarchy pUIH, out _, out _, out int pfPresent));
      return pfPresent != 0;
    }

    public static bool IsFileCompareWindowPane(IVsWindowFrame frame) {
      return IsFileCompareWindowPane(frame, false);
    }

    public static bool IsFileCompareWindowPane(IVsWindowFrame frame, bool checkName) {
      if (frame == null)
        return false;

      // Compares the frame's editor type with the COM GUID of the file compare editor factory; a
      // failed read gives Guid.Empty and so false.
      bool result = GetFrameGuidPropetry(frame, (int)__VSFPROPID.VSFPROPID_guidEditorType) == typeof(VsFileCompareEditorFactory).GUID;

      if (checkName && !result) {
        // With checkName, a moniker ending in ".cdiff" also counts: for "x.cdiff" the length is 7
        // and IndexOf gives 1, which equals 7 - 6.
        string diffDocName = GetFrameProperty(frame, (int)__VSFPROPID.VSFPROPID_pszMkDocument, false) as string;
        result = (diffDocName != null) && diffDocName.IndexOf(".cdiff") == (diffDocName.Length - 6);
      }
      return result;
    }

    public static bool IsFolderCompareWindowPane(IVsWindowFrame frame) {
      if (frame == null)
        return false;

      bool result = GetFrameGuidPropetry(frame, (int)__VSFPROPID.VSFPROPID_guidEditorType) == typeof(VsFolderCompareEditorFactory).GUID;
      return result;
    }

    public static bool IsFileCompareOrChildFrame(IVsWindowFrame docFrame) {
      return IsFileCompareChildFrame(docFrame) || IsFileCompareWindowPane(docFrame);
    }
    
    public static bool IsFileCompareChildFrame(IVsWindowFrame docFrame) {
      return GetFileCompareParentFrame(docFrame) != null;
    }

    /// <summary>
    /// Climbs at most two levels of parent frames and returns the first that is a file compare
    /// pane, judged by editor type or .cdiff moniker; deeper nesting is not searched.
    /// </summary>
    public static IVsWindowFrame GetFileCompareParentFrame(IVsWindowFrame docFrame) {
      if (docFrame == null)
        return null;

      if (GetDocumentParentHwnd(docFrame) == IntPtr.Zero)
        return null;

      IVsWindowFrame parentFrame = GetDocumentParentFrame(docFrame);
      if (parentFrame == null)
        return null;
      
      if (IsFileCompareWindowPane(parentFrame, true))
        return parentFrame;

      if (GetDocumentParentHwnd(parentFrame) == IntPtr.Zero)
        return null;

      // GetDocumentParentFrame can return null here; IsFileCompareWindowPane treats null as false,
      // so the method then returns null.
      parentFrame = GetDocumentParentFrame(parentFrame);
      if (IsFileCompareWindowPane(parentFrame, true))
        return parentFrame;
      return null;
    }
    
    public static bool IsFrameSupported(IVsWindowFrame docFrame) {
      // The null check comes first because GetCodeWindow throws on a null frame; the code window,
      // buffer and view must all be found for the frame to count as supported.
      return docFrame!= null && GetCodeWindow(docFrame) != null && GetTextBuffer(docFrame) != null && GetTextView(docFrame)!= null;
    }

    #endregion

    public static IVsWindowFrame CreateNewDocument(IVsUIShellOpenDocument shellOpenDoc,
      string filePath, Guid editorType, Guid logicalView, string languageExt, out IVsUIHierarchy pUIHier, out uint itemID) {

      // Opens with a null physical view; the language extension only decides between the UseView
      // and UseEditor flags.
      return CreateNewDocument(shellOpenDoc, filePath, editorType, logicalView, null, VsLanguageServiceUtils.ShouldBeOpenedWithDefaultView(languageExt), out pUIHier, out itemID);
    }

    public static IVsWindowFrame CreateNewDocument(FrameInfo frameInfo) {
      IVsUIHierarchy pUIHier;
      uint itemID;
      IVsWindowFrame frame;
      // Returns null without opening anything when the document is already open in any view, so a
      // borrowed frame is not opened twice.
      if (VsShellUtilities.IsDocumentOpen(serviceProvider, frameInfo.FilePath, VSConstants.LOGVIEWID_Any, out pUIHier, out itemID, out frame))
        return null;

      IVsUIShellOpenDocument uiShellOpenDocument = serviceProvider.GetService(typeof(SVsUIShellOpenDocument)) as IVsUIShellOpenDocument;
      // Reopens with the saved editor guid and physical view, using UseEditor because useView is
      // false, and passes an empty logical view guid.
      return CreateNewDocument(uiShellOpenDocument, frameInfo.FilePath, frameInfo.EditorGuid, Guid.Empty, frameInfo.View, false, out pUIHier, out itemID);
    }

    /// <summary>
    /// Lazy iterator over the running document table; each frame comes from resolving the
    /// document's path with GetDocumentFrame, so documents without an open frame are left out.
    /// </summary>
    public static IEnumerable<IVsWindowFrame> GetAllFrames() {
      IVsRunningDocumentTable rdt = serviceProvider.GetService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;

      if (rdt != null) {
        // The flags query is only available through IVsRunningDocumentTable4; without it,
        // transient documents are not filtered out.
        IVsRunningDocumentTable4 rdt4 = rdt as IVsRunningDocumentTable4;
        IEnumRunningDocuments documents = null;
        rdt.GetRunningDocumentsEnum(out documents);
        uint[] docCookie = new uint[1];
        uint fetched;
        // Fetches one cookie at a time and stops on any result other than S_OK, or when nothing
        // was fetched.
        while (documents.Next(1, docCookie, out fetched) == VSConstants.S_OK && (1 == fetched)) {
          IntPtr docData = IntPtr.Zero;
          try {
            if (rdt4 != null) {
              uint docFlags = rdt4.GetDocumentFlags(docCookie[0]);
              const uint RDT_TransientDoc = 0x40000;
              if ((docFlags & RDT_TransientDoc) != 0) {
                continue;
              }
            }
            uint docCookie2, grfRDTFlag, itemid;
            IVsHierarchy hier;
            string pathName;
            // GetDocumentInfo hands back docData as an IUnknown reference owned here. The finally
            // block releases it on continue, and also when a consumer stops enumerating early,
            // because disposing the iterator runs the finally.
            rdt.GetDocumentInfo(docCookie[0], out grfRDTFlag, out itemid, out docCookie2, out pathName, out hier, out itemid, out docData);
            IVsWindowFrame frame = GetDocumentFrame(pathName);

            if (frame != null)
              yield return frame;
          }
          finally {
            if (docData != IntPtr.Zero)
              Marshal.Release(docData);
          }
        }
      }
    }

    /// <summary>
    /// Opens the file through its project with either a specific editor or a view. DoOpen is always
    /// included in the flags, and a failing HRESULT yields null.
    /// </summary>
    private static IVsWindowFrame CreateNewDocument(IVsUIShellOpenDocument shellOpenDoc,
      string filePath, Guid editorType, Guid logicalView, string physicalView, bool useView, out IVsUIHierarchy pUIHier, out uint itemID) {
      IOleServiceProvider pOleSP;
      IVsWindowFrame newFrame;
      uint openFlags = (uint)__VSSPECIFICEDITORFLAGS.VSSPECIFICEDITOR_DoOpen;

      if (useView)
        openFlags |= (uint)__VSSPECIFICEDITORFLAGS.VSSPECIFICEDITOR_UseView;
      else
        openFlags |= (uint)__VSSPECIFICEDITORFLAGS.VSSPECIFICEDITOR_UseEditor;

      if (ErrorHandler.Succeeded(shellOpenDoc.OpenDocumentViaProjectWithSpecific(filePath, openFlags, ref editorType,
        physicalView, ref logicalView, out pOleSP, out pUIHier, out itemID, out newFrame)))
        return newFrame;
      return null;
    }

    /// <summary>
    /// Closes with a save prompt, then reports success when the document no longer maps to this
    /// frame. That is the case when the moniker can no longer be read, or when a fresh lookup
    /// returns another frame. A frame still open, as after a cancelled prompt, gives false.
    /// </summary>
    private static bool CloseFrame(IVsWindowFrame docFrame) {
      if (docFrame == null)
        throw new ArgumentNullException("docFrame");
      
      __FRAMECLOSE flags = __FRAMECLOSE.FRAMECLOSE_PromptSave;
      
      // The HRESULT is ignored; success is judged only by the lookup below.
      docFrame.CloseFrame((uint)flags);
      string moniker = GetDocumentMoniker(docFrame);
      if (string.IsNullOrEmpty(moniker) || GetDocumentFrame(moniker) != docFrame)
        return true;

      return false;
    }

    private static FrameInfo CloseFrame(IVsWindowFrame docFrame, ComparedFile file) {
      if (docFrame == null)
        throw new ArgumentNullException("docFrame");

      if (file == (ComparedFile)null)
        throw new ArgumentNullException("file");

      __FRAMECLOSE flags = __FRAMECLOSE.FRAMECLOSE_PromptSave;
      
      // A new, never-saved document is first saved through Save As on its hierarchy item; a failed
      // or cancelled save returns null and leaves the frame open.
      if (IsOpenedFileNew(file.File)) {
        IVsTextLines textBuffer = GetTextBuffer(docFrame);
        if (textBuffer != null) {
          IVsPersistHierarchyItem docItem = GetDocumentHierarchyItem(docFrame, false);
          if (docItem != null) {
            int pfCanceled;
            int iItemid = GetDocumentItemID(docFrame, true);
            // SaveItem takes the buffer as a raw IUnknown; the reference obtained here is released
            // right after the call, whatever its result.
            IntPtr pITextBuuferUnknown = Marshal.GetIUnknownForObject(textBuffer);

            int saveResult = docItem.SaveItem(VSSAVEFLAGS.VSSAVE_SaveAs, string.Empty, (uint)iItemid, pITextBuuferUnknown, out pfCanceled);
            Marshal.Release(pITextBuuferUnknown);
            if (saveResult != VSConstants.S_OK || pfCanceled != 0)
              return null;

            // The ComparedFile passed in is updated in place, so the caller's list sees the saved
            // path; after this save the close uses SaveIfDirty instead of a prompt.
            file.File = GetDocumentMoniker(docFrame);
            file.Title = string.Empty;
            flags = __FRAMECLOSE.FRAMECLOSE_SaveIfDirty;
          }
        }
      }

      // Editor guid (including the DocData fallback) and physical view are read before the frame
      // closes, so the returned FrameInfo can reopen the document the same way.
      Guid editorId = GetDocumentEditorTypeGuid(docFrame, true);
      string physicalView = GetDocumentPhysicalView(docFrame);
      if (ErrorHandler.Succeeded(docFrame.CloseFrame((uint)flags))) {
        string moniker = GetDocumentMoniker(docFrame);
        // Same closed-check as in the other CloseFrame overload.
        if (string.IsNullOrEmpty(moniker) || GetDocumentFrame(moniker) != docFrame) {
          Application.DoEvents(); // this seems to be very important or WE!!! will lose the focus
          return new FrameInfo(file.File, editorId, physicalView);
        }
      }
      
      return null;
    }

    /// <summary>
    /// Closes every open frame whose DocView is a VsCompareWindowPane, saving dirty ones without a
    /// prompt; the close results are not checked.
    /// </summary>
    internal static void CloseComparisonDocuments() {
      IVsRunningDocumentTable rdt = serviceProvider.GetService(typeof(IVsRunningDocumentTable)) as IVsRunningDocumentTable;

      if (rdt != null) {
        IEnumRunningDocuments documents = null;
        rdt.GetRunningDocumentsEnum(out documents);
        uint[] docCookie = new uint[1];
        uint fetched;
        while (documents.Next(1, docCookie, out fetched) == VSConstants.S_OK && (1 == fetched)) {
          uint docFlag, dwItemid, dwDocCookie;
          string pathName;
          IVsHierarchy pHierarchy;
          IntPtr docData = IntPtr.Zero;
          try {
            // docData is released in finally, as in GetAllFrames.
            rdt.GetDocumentInfo(docCookie[0], out docFlag, out dwItemid, out dwDocCookie, out pathName, out pHierarchy, out dwItemid, out docData);
            IVsWindowFrame temp = GetDocumentFrame(pathName);
            if (temp != null && GetDocumentView<VsCompareWindowPane>(temp) != null)
              temp.CloseFrame((uint)__FRAMECLOSE.FRAMECLOSE_SaveIfDirty);
          }
          finally {
            if (docData != IntPtr.Zero)
              Marshal.Release(docData);
          }
        }
      }
    }

    /// <summary>
    /// A pane matches when every requested path equals one of its FilesPaths by
    /// PathHelper.PathsAreEqual, and extra pane files are allowed. For files {a, b}, a pane with
    /// {a, b, c} matches but a pane with {a} does not. An empty request matches the first file
    /// compare pane found.
    /// </summary>
    internal static VsFileCompareWindowPane FindFileCompareWindowPane(params string[] files) {
      return FindCompareWindowPane<VsFileCompareWindowPane>(
        delegate(VsFileCompareWindowPane windowPane) { 
          List<string> paneContainedFiles = new List<string>(windowPane.FilesPaths);
          bool fileFoundInCollection = true;
          foreach (var newFilePath in files) {
            var oldFilePath = paneContainedFiles.Find(delegate(string paneFilePath) {
              return PathHelper.PathsAreEqual(paneFilePath, newFilePath);
            });
            // The &= keeps checking all paths instead of stopping at the first miss; the result is
            // the same either way.
            fileFoundInCollection &= !string.IsNullOrEmpty(oldFilePath);
          }
          return fileFoundInCollection;
        }
      );
    }

    /// <summary>
    /// Matches a folder pane whose source and target equal the two folders in either order, so
    /// swapping them finds the same pane.
    /// </summary>
    internal static VsFolderCompareWindowPane FindFolderCompareWindowPane(string sourceFolder, string targetFolder) {
      return FindCompareWindowPane<VsFolderCompareWindowPane>(
        delegate(VsFolderCompareWindowPane windowPane) {
          return
            (PathHelper.PathsAreEqual(windowPane.SourceFolder, sourceFolder) && PathHelper.PathsAreEqual(windowPane.TargetFolder, targetFolder)) ||
            (PathHelper.PathsAreEqual(windowPane.TargetFolder, sourceFolder) && PathHelper.PathsAreEqual(windowPane.SourceFolder, targetFolder));
        }
      );
    }

    internal static bool IsAnyComparisonDocumentOpen() {
      VsCompareWindowPane activeWindow = FindCompareWindowPane<VsCompareWindowPane>(
        delegate(VsCompareWindowPane windowPane) {
          // Accepts any pane, so the result only tells whether some frame's DocView is a compare
          // pane.
          return true;
        }
      );
      return activeWindow != null;
    }

    #region AutoClosing support
    /// <summary>
    /// Saves all running documents with a prompt, and the result is true for S_OK or S_FALSE.
    /// isActionSuccessful starts at 0, which is S_OK, so a missing running document table also
    /// gives true.
    /// </summary>
    internal static bool SimulateSaveBeforeClosing(bool markAsUnsavable) {
      var isActionSuccessful = 0;
      var runningDocumentTable = serviceProvider.GetService(typeof(IVsRunningDocumentTable)) as IVsRunningDocumentTable;
      if (runningDocumentTable != null) {
        isActionSuccessful = runningDocumentTable.SaveDocuments((uint)__VSRDTSAVEOPTIONS.RDTSAVEOPT_PromptSave, null, VSConstants.VSITEMID_NIL, 0);
        // Only when SaveDocuments returns S_FALSE and markAsUnsavable is set are the
        // RDT_UnsavableFlags bits set, via ModifyDocumentFlags, on every running document.
        if (isActionSuccessful == VSConstants.S_FALSE) {
          if (markAsUnsavable) {
            IEnumRunningDocuments enumerator = null;
            runningDocumentTable.GetRunningDocumentsEnum(out enumerator);

            const uint RDT_UnsavableFlags = 0x28;
            uint[] docCookie = new uint[1];
            uint fetched;
            while (enumerator.Next(1, docCookie, out fetched) == VSConstants.S_OK && (1 == fetched)) {
              uint dwItemid, grfRDTFlag, dwDocCookie;
              string pathName;
              IVsHierarchy pHierarchy;
              IntPtr docData = IntPtr.Zero;
              try {
                runningDocumentTable.GetDocumentInfo(docCookie[0], out grfRDTFlag, out dwItemid, out dwDocCookie, out pathName, out pHierarchy, out dwItemid, out docData);
                runningDocumentTable.ModifyDocumentFlags(docCookie[0], RDT_UnsavableFlags, 1);
              }
              finally {
                if (docData != IntPtr.Zero)
                  Marshal.Release(docData);
              }
            }
          }
        }
      }
      return (isActionSuccessful == VSConstants.S_OK) || (isActionSuccessful == VSConstants.S_FALSE);
    }
    #endregion

    /// <returns> IVsWindowFrame or null. null is returned if file path == null or docFrame == null or unsuported docFrame </returns>
    private static IVsWindowFrame GetFrameNeededToClose(string filePath) {
      if (string.IsNullOrEmpty(filePath))
        return null;

      IVsWindowFrame docFrame = GetDocumentFrame(filePath);
      // A frame is returned only when cloning is not supported for it or its default editor is not
      // supported; documents that pass both checks give null. A document inside a file compare
      // window yields that outer frame instead.
      if (docFrame != null && (!IsCloneOperationSupported(docFrame) || !VsLanguageServiceUtils.IsDefaultEditorSupported(docFrame))) {    
        IVsWindowFrame parentFrame = GetFileCompareParentFrame(docFrame);
        if (parentFrame != null)
          return parentFrame;
        return docFrame;
      }
      return null;
    }


    /// <summary>
    /// Builds information about document in Visual Studio
    /// </summary>
    /// <param name="fileName">Document name</param>
    /// <param name="docFrame">Output frame parameter</param> 
    /// <param name="pUIHier">Output pruper hierarchy parameter</param>
    /// <param name="itemID">Output item id parameter</param>
    /// <returns> true - if file is found in a projects or SDI document, false - otherwise</returns>
    private static bool ObtainDocumentInfo(string fileName, out IVsWindowFrame docFrame, out IVsUIHierarchy pUIHier, out uint itemID) {
      // Any exception is swallowed and reported as not open, with all outputs cleared. When the
      // document is simply not open, only docFrame is forced to null and the other outputs keep
      // what IsDocumentOpen set.
      try {
        if (!VsShellUtilities.IsDocumentOpen(serviceProvider, fileName, VSConstants.LOGVIEWID_Any, out pUIHier, out itemID, out docFrame))
          docFrame = null;
      }
      catch {//ArgumentException, Exception, ArgumentNullException etc
        docFrame = null; pUIHier = null; itemID = 0;
      }
      return docFrame != null;
    }

    private static bool ObtainUIHierarchyInfo(string fileName, out IVsUIHierarchy pUIHier, out uint itemID) {
      IVsWindowFrame docFrame;
      // The result follows the frame lookup, so a file that is in a project but not open in a
      // frame reports false.
      return ObtainDocumentInfo(fileName, out docFrame, out pUIHier,out itemID);
    }

    private static bool CheckForValidFilePath(string filePath, out string errorMessage) {
      errorMessage = null;
      try {
        // Used only for its exception: if GetFullPath throws, e.g. for illegal characters, the
        // path counts as invalid and the exception's message becomes the error text.
        string fullPath = Path.GetFullPath(filePath);
      }
      catch(Exception ex) {
        errorMessage = ex.Message;
        return false;
      }
      return true;
    }

    /// <summary>
    /// With isThrowException false, a null frame, an exception or a failing HRESULT all yield null;
    /// with it true, each of those throws. A successful HRESULT returns the value even when it is
    /// null.
    /// </summary>
    private static object GetFrameProperty(IVsWindowFrame frame, int propID, bool isThrowException) {
      if (frame == null) {
        if (isThrowException)
          throw new ArgumentNullException("frame");
        else
          return null;
      }

      object val;
      int result;
      try {
        result = frame.GetProperty(propID, out val);
      }
      catch (Exception _ex) {
        if (isThrowException)
          throw _ex;
        else
          return null;
      }

      if (isThrowException)
        ErrorHandler.ThrowOnFailure(result);
      return ErrorHandler.Succeeded(result) ? val : null;
    }

    /// <summary>
    /// A null hierarchy always throws, while failures of the read itself always yield null,
    /// whatever the cause.
    /// </summary>
    private static object GetUIHierarchyProperty(IVsUIHierarchy pUIHier, uint itemID, int propID) {
      if (pUIHier == null)
        throw new ArgumentNullException("pUIHier");

      try {
        object val;
        if (ErrorHandler.Succeeded(pUIHier.GetProperty(itemID, propID, out val)))
          return val;
      }
      catch (Exception) {
      }
      return null;
    }

    /// <summary>
    /// A null frame always throws; a failing read or an exception yields Guid.Empty, which callers
    /// treat as an unknown editor.
    /// </summary>
    private static Guid GetFrameGuidPropetry(IVsWindowFrame frame, int propID) {
      if (frame == null)
        throw new ArgumentNullException("frame");

      try {
        Guid ret;
        if (ErrorHandler.Succeeded(frame.GetGuidProperty(propID, out ret)))
          return ret;
      }
      catch (Exception) {
      }
      return System.Guid.Empty;
    }

    /// <summary>
    /// A null frame throws regardless of isThrowException; otherwise a failing set is reported as
    /// false or as an exception, depending on the flag.
    /// </summary>
    private static bool SetFrameProperty(IVsWindowFrame frame, int propID, object newValue, bool isThrowException){
      if (frame == null)
        throw new ArgumentNullException("frame");

      int result;
      try {
        result = frame.SetProperty(propID, newValue);
      }
      catch (Exception _ex) {
        if (isThrowException)
          throw _ex; 
        else
          return false;
      }

      if (isThrowException)
        ErrorHandler.ThrowOnFailure(result);

      return ErrorHandler.Succeeded(result);
    }

    /// <summary>
    /// Same pattern as SetFrameProperty, applied to a hierarchy item's property.
    /// </summary>
    private static bool SetUIHierarchyProperty(IVsUIHierarchy pUIHier, uint itemID, int propID, object newValue, bool isThrowException) {
      if (pUIHier == null)
        throw new ArgumentNullException("pUIHier");

      int result;
      try {
        result = pUIHier.SetProperty(itemID, propID, newValue);
      }
      catch (Exception _ex) {
        if (isThrowException)
          throw _ex;
        else
          return false;
      }

      if (isThrowException)
        ErrorHandler.ThrowOnFailure(result);

      return ErrorHandler.Succeeded(result);
    }

    private static IType GetInterfaceByGuid<IType>(IVsWindowFrame docFrame) where IType : class {
      if (docFrame == null)
        throw new ArgumentNullException("docFrame");

      // typeof(IType).GUID is the interface id declared on the interop type, which the view is
      // queried for; any failure or exception yields null.
      Guid guidTextManagerInterface = typeof(IType).GUID;
      try {
        IntPtr ppunk;
        if (ErrorHandler.Succeeded(docFrame.QueryViewInterface(ref guidTextManagerInterface, out ppunk)))        
          return Marshal.GetObjectForIUnknown(ppunk) as IType;
      }
      catch { }

      return default(IType);
    }

    /// <summary>
    /// Returns the first pane, in running document table order, whose DocView is a T and satisfies
    /// match. Because GetAllFrames is lazy, returning early also ends that enumeration and runs its
    /// release code.
    /// </summary>
    private static T FindCompareWindowPane<T>(Predicate<T> match) where T : class, IVsWindowPane {
      foreach (IVsWindowFrame frame in GetAllFrames()) {
        T view = VsDocumentUtils.GetDocumentView<T>(frame);
        if (view != null && match(view))
          return view;
      }
      return default(T);
    }
  }
}
