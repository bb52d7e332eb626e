/*
 * Hosts a folder comparison as a Visual Studio document window. SetSite registers pane-level
 * services, takes the comparison arguments stored under the frame's document moniker and builds a
 * FolderCompareControl from them; ClosePane unhooks and disposes that control. Shell commands and
 * the Find dialog reach the control through Exec, QueryStatus and the IVsFindTarget members, which
 * delegate to the control's command service and search helper. Most members read compareControl,
 * so they depend on SetSite having run first, and the document always reports itself as not dirty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Common;
using Devart.Common.IoC;
using Devart.CodeCompare;
using Devart.FolderCompare;
using Devart.Shell.Compare;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
using IOleCommandTarget = Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget;
using OLECMD = Microsoft.VisualStudio.OLE.Interop.OLECMD;
using OLECMDF = Microsoft.VisualStudio.OLE.Interop.OLECMDF;
using RECT = Microsoft.VisualStudio.OLE.Interop.RECT;
using File = System.IO.File;
using IVsFindTarget = Microsoft.VisualStudio.TextManager.Interop.IVsFindTarget;
using IPersist = Microsoft.VisualStudio.OLE.Interop.IPersist;
using SearchService = Devart.FolderCompare.SearchService;
using System.Windows.Forms;
using Microsoft.VisualStudio.TextManager.Interop;
using IServiceProvider = System.IServiceProvider;
using ComparedArgs = Devart.FolderCompare.ComparedArgs;
using ComparedArgsMap = Devart.FolderCompare.ComparedArgsMap;

namespace Devart.CodeCompare.Vs
{
  internal class VsFolderCompareWindowPane : VsCompareWindowPane, IVsWindowPane, IVsPersistDocData, IOleCommandTarget, IPersistFileFormat, IPersist, IVsFindTarget
  {
    public const string DefaultDocumentNamePrefix = "Folder Compare - {0}";

    private const uint FindNextCommandId = 226u;
    private const uint FindPreviousCommandId = 331u;

    private const uint FindOptionBackwards = 8u;
    private const uint SupportedFindOptions = 17903627u;
    private const uint WholeLineBufferFlags = 3u;
    private const uint FindResultFound = 1u;

    private const uint OwnerCaptionPropertyId = 0u;
    private const uint SupportsReplacePropertyId = 1u;
    private const uint ScopeDescriptionPropertyId = 3u;
    private const uint SearchTypeDescriptionPropertyId = 4u;
    private const uint OwnerWindowFramePropertyId = 5u;
    private const uint SingleLinePropertyId = 6u;
    
    /// <summary>
    /// Package-level command service resolved once in the constructor; SetSite wraps it in a
    /// VsFolderCompareCommandService of this pane's own. The as-cast leaves it null if the provider
    /// holds none.
    /// </summary>
    private readonly VsCommandService parentCommonCommandService;

    private FolderCompareControl compareControl;
    /// <summary>
    /// Options and text of the previous Find call; Find compares against them to decide whether the
    /// next search counts as a first search.
    /// </summary>
    private uint grfOptionsOld;
    private string pszSearchOld = string.Empty;

    public VsFolderCompareWindowPane(IocServiceProvider packageProvider)
      : base(packageProvider)
    {
      parentCommonCommandService = packageProvider.GetService(typeof(VsCommandService)) as VsCommandService;
    }

    public override string DocumentName
    {
      // Empty until SetSite has created the control, so early callers get an empty name instead of
      // an exception.
      get { return compareControl != null ? compareControl.DocumentName : string.Empty; }
    }

    public string SourceFolder
    {
      // Unlike DocumentName there is no null check, so reading this before SetSite throws.
      get { return compareControl.SourceFolder; }
    }

    public string TargetFolder
    {
      get { return compareControl.TargetFolder; }
    }

    protected override string Status
    {
      get { return compareControl != null ? compareControl.Status : base.Status; }
    }

    protected override bool InProgress
    {
      get { return compareControl != null ? compareControl.InProgress : base.InProgress; }
    }

    private void CompareControlDocumentNameChanged(object sender, EventArgs e)
    {
      // For example, a DocumentName of "left vs right" gives the caption "Folder Compare - left vs
      // right", which is written to this pane's frame.
      var documentName = string.Format(DefaultDocumentNamePrefix, DocumentName);
      VsDocumentUtils.SetUIHierarchyCaption(ServiceProvider.Resolve<IVsWindowFrame>(), documentName, true);
    }

    #region IVsWindowPane Members
    public override int ClosePane()
    {
      try
      {
        // The frame's document moniker names a file, which is deleted as part of closing. An
        // exception at any step ends the method there, and it is traced, reported and returned as
        // E_FAIL.
        var documentMoniker = VsDocumentUtils.GetDocumentMoniker(ServiceProvider.GetService(typeof(IVsWindowFrame)) as IVsWindowFrame);
        
        File.Delete(documentMoniker);
        
        // Handlers are removed before Dispose so nothing the control raises while shutting down
        // calls back into a closing pane.
        compareControl.DocumentNameChanged -= CompareControlDocumentNameChanged;
        compareControl.StatusChanged -= CompareControlStatusChanged;
        compareControl.RequestUpdateUI -= CompareControlRequestUpdateUI;
        compareControl.Dispose();
        base.ClosePane();
        return VSConstants.S_OK;
      }
      catch (Exception e)
      {
        Tracer.WriteError(e);
        VsOperationFailedProvider.HandleException(e);
        return VSConstants.E_FAIL;
      }
    }

    public override int SetSite(IOleServiceProvider psp)
    {
      try
      {
        // The frame and the services below are registered before the control is built, because the
        // control is constructed with this same ServiceProvider.
        var frame = new Microsoft.VisualStudio.Shell.ServiceProvider(psp).GetService(typeof(IVsWindowFrame)) as IVsWindowFrame;
        ServiceProvider.Add(typeof(IVsWindowFrame), frame);
        ServiceProvider.Add(typeof(VsFolderCompareWindowPane), this);
        ServiceProvider.Add(typeof(VsCommandService), new VsFolderCompareCommandService(parentCommonCommandService));
        ServiceProvider.Add(typeof(IShortcutProvider), typeof(VsShortcutProvider));

        var documentMoniker = VsDocumentUtils.GetDocumentMoniker(frame);
        // Arguments are looked up in a shared map under the document moniker and then removed, so
        // each moniker's entry is consumed once and not kept after the pane takes it.
        ComparedArgs comparedArgs = ComparedArgsMap.Instance[documentMoniker];
        ComparedArgsMap.Instance.Remove(documentMoniker);
        compareControl = new FolderCompareControl(ServiceProvider, comparedArgs);

        compareControl.Dock = DockStyle.Fill;
        compareControl.DocumentNameChanged += CompareControlDocumentNameChanged;
        compareControl.StatusChanged += CompareControlStatusChanged;
        compareControl.RequestUpdateUI += CompareControlRequestUpdateUI;

        Controls.Add(compareControl);
        RemoveTempPanel();

        VsVSGTooltipHelper.Attach(this);
        return VSConstants.S_OK;
      }
      catch (Exception e)
      {
        Tracer.WriteError(e);
        VsOperationFailedProvider.HandleException(e);
        return VSConstants.E_FAIL;
      }
    }

    private void CompareControlStatusChanged(object sender, EventArgs e)
    {
      // Status is pushed only when this pane's frame is the active frame, so a comparison running
      // in a background window does not overwrite the status shown for another window.
      if (ServiceProvider.Resolve<VsSelectionObserver>().ActiveFrame == ServiceProvider.Resolve<IVsWindowFrame>())
      {
        SetInfo();
      }
    }

    private void CompareControlRequestUpdateUI(object sender, EventArgs e)
    {
      IVsUIShell uiShell = ServiceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell;
      if (uiShell != null)
      {
        // Asks the shell to re-query command states, which comes back through QueryStatus; an
        // argument of 0 requests a deferred rather than immediate update.
        uiShell.UpdateCommandUI(0);
      }
    }

    #endregion

    #region IOleCommandTarget Members
    public int Exec(
      ref Guid pguidCmdGroup,
      uint nCmdID,
      uint nCmdexecopt,
      IntPtr pvaIn,
      IntPtr pvaOut)
    {
      try
      {
        // Commands go to the control's own command service together with its action service. With
        // no control or service the result is NOTSUPPORTED; exceptions are reported and returned
        // as CANCELED.
        if (compareControl != null)
        {
          var commandService = compareControl.GetService(typeof(VsCommandService)) as VsCommandService;
          if (commandService != null)
          {
            return commandService.Exec(compareControl.GetService(typeof(IActionService)) as IActionService, ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
          }
        }
      }
      catch (Exception e)
      {
        VsOperationFailedProvider.HandleException(e);
        return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_CANCELED;
      }
      return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
    }

    public int QueryStatus(
      ref Guid pguidCmdGroup,
      uint cCmds,
      OLECMD[] prgCmds,
      IntPtr pCmdText)
    {
      try
      {
        if (compareControl != null)
        {
          // Only the first entry of prgCmds is checked. Find Next and Find Previous in the
          // standard command set are marked supported here before the control's command service is
          // consulted.
          if (pguidCmdGroup == VsMenus.guidStandardCommandSet97 && (prgCmds[0].cmdID == FindNextCommandId || prgCmds[0].cmdID == FindPreviousCommandId))
          {
            prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED;
            return VSConstants.S_OK;
          }
          var commandService = compareControl.GetService(typeof(VsCommandService)) as VsCommandService;
          if (commandService != null)
          {
            return commandService.QueryStatus(compareControl.GetService(typeof(IActionService)) as IActionService, ref pguidCmdGroup, cCmds, prgCmds, pCmdText);
          }
        }
      }
      catch (Exception e)
      {
        VsOperationFailedProvider.HandleException(e);
        return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_CANCELED;
      }
      return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
    }
    #endregion
    #region IVsPersistDocData Members

    public override int IsDocDataDirty(out int pfIsDirty)
    {
      // The pane keeps no editable data, so it always reports itself clean.
      pfIsDirty = 0;
      return VSConstants.S_OK;
    }

    public override int SaveDocData(
      VSSAVEFLAGS dwSave,
      out string pbstrMkDocumentNew,
      out int pfSaveCanceled)
    {
      // Reports success without writing anything and without a new document moniker.
      pbstrMkDocumentNew = null;
      pfSaveCanceled = (int)VSConstants.S_FALSE;
      return VSConstants.S_OK;
    }
    #endregion
    #region IPersistFileFormat Members

    public override int IsDirty(out int pfIsDirty)
    {
      pfIsDirty = 0;
      return VSConstants.S_OK;
    }
    #endregion
    #region IVsFindTarget Members
    public int Find(string pszSearch, uint grfOptions, int fResetStartPoint, IVsFindHelper pHelper, out uint pResult)
    {
      pResult = 0;
      if(compareControl.SearchHelper != null)
      {
        // A new search text, changed options or a reset request marks the next search as first;
        // repeating "foo" with the same options leaves the flag untouched, while switching to
        // "bar" sets it.
        if(pszSearchOld != pszSearch || grfOptionsOld != grfOptions || fResetStartPoint != 0)
        {
          grfOptionsOld = grfOptions;
          pszSearchOld = pszSearch;
          compareControl.SearchHelper.State.IsFirstSearch = true;
        }

        // Without a find helper nothing can be matched, and the call falls through to E_NOTIMPL.
        if(pHelper != null)
        {
          // Direction comes from the FindOptionBackwards bit of grfOptions. The predicate tests
          // each comparison result by its source node's name, or its target node's name when there
          // is no source node, and rejects results with neither.
          SearchResult searchResult = compareControl.SearchHelper.Find(false, (grfOptions & FindOptionBackwards) == FindOptionBackwards, 
            compareResult =>
            {
              string name;
              if(compareResult.SourceNode != null)
                name = compareResult.SourceNode.Name;
              else if(compareResult.TargetNode != null)
                name = compareResult.TargetNode.Name;
              else
                return false;
              uint iTextBegin;
              uint iTextEnd;
              string pbstrText;
              int pfFound;
              // The name goes to the helper as an array of UTF-16 code units with its length,
              // together with the unchanged search text and grfOptions, so the helper applies the
              // dialog's matching options; only pfFound is used.
              pHelper.FindInText(pszSearch, string.Empty, grfOptions, WholeLineBufferFlags, (uint)name.Length, name.Select(c => (ushort)c).ToArray(), out iTextBegin, out iTextEnd, out pbstrText, out pfFound);
              return pfFound != 0;
            });

          // On a match the control moves to it and pResult becomes FindResultFound; otherwise
          // pResult stays 0 while the method still returns S_OK.
          if(searchResult != null)
          {
            compareControl.SearchHelper.GoTo(searchResult);
            pResult = FindResultFound;
          }
          
          return VSConstants.S_OK;
        }
      }
      return VSConstants.E_NOTIMPL;
    }

    public int GetCapabilities(bool[] pfImage, uint[] pgrfOptions)
    {
      // Each output array is written only when present and non-empty. pfImage is false, matching
      // GetSearchImage returning E_NOTIMPL, and pgrfOptions receives the SupportedFindOptions
      // mask.
      if(pfImage != null && pfImage.Length > 0)
        pfImage[0] = false;
      if(pgrfOptions != null && pgrfOptions.Length > 0)
        pgrfOptions[0] = SupportedFindOptions;
      return VSConstants.S_OK;
    }

    public int GetCurrentSpan(TextSpan[] pts)
    {
      return VSConstants.S_OK;
    }

    public int GetFindState(out object ppunk)
    {
      ppunk = null;
      return VSConstants.S_OK;
    }

    public int GetMatchRect(RECT[] prc)
    {
      return VSConstants.S_OK;
    }

    public int GetProperty(uint propid, out object pvar)
    {
      pvar = null;
      // Any property id not listed below returns E_NOTIMPL with pvar left null.
      switch(propid)
      {
        case OwnerCaptionPropertyId:
          pvar = DocumentName;
          break;
        case OwnerWindowFramePropertyId:
          pvar = ServiceProvider.Resolve<IVsWindowFrame>();
          break;
        case ScopeDescriptionPropertyId:
        case SearchTypeDescriptionPropertyId:
          pvar = string.Empty;
          break;
        case SingleLinePropertyId:
          pvar = false;
          break;
        case SupportsReplacePropertyId:
          pvar = true;
          break;
        default:
          return VSConstants.E_NOTIMPL;
      }

      return VSConstants.S_OK;
    }

    public int GetSearchImage(uint grfOptions, IVsTextSpanSet[] ppSpans, out IVsTextImage ppTextImage)
    {
      ppTextImage = null;
      return VSConstants.E_NOTIMPL;
    }

    public int MarkSpan(TextSpan[] pts)
    {
      return VSConstants.S_OK;
    }

    public int NavigateTo(TextSpan[] pts)
    {
      return VSConstants.S_OK;
    }

    public int NotifyFindTarget(uint notification)
    {
      return VSConstants.S_OK;
    }

    public int Replace(string pszSearch, string pszReplace, uint grfOptions, int fResetStartPoint, IVsFindHelper pHelper, out int pfReplaced)
    {
      pfReplaced = 0;
      return VSConstants.E_NOTIMPL;
    }

    public int SetFindState(object pUnk)
    {
      return VSConstants.S_OK;
    }
    #endregion
  }
}
