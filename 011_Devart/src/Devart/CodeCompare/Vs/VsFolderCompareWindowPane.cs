/*
 * Hosts a FolderCompareControl inside a Visual Studio document frame. SetSite takes the frame from
 * the shell and registers it with the pane's services in the IoC provider. It then takes the
 * ComparedArgs stored in ComparedArgsMap under the frame's file path and builds the control from
 * them. ClosePane deletes that file, detaches the handlers and disposes the control. Exec and
 * QueryStatus forward commands to the control's ActionDispatcher, and Find matches node names
 * through the control's SearchHelper and the IDE's text matcher. The control exists only after
 * SetSite, so everything that uses it depends on that call order.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Devart.Common;
using Devart.Common.IoC;
using Devart.FolderCompare;
using Devart.Shell.Compare;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace Devart.CodeCompare.Vs
{
  /// <summary>
  /// Document pane that hosts the folder compare control and provides command routing
  /// and find support for it.
  /// </summary>
  internal sealed class VsFolderCompareWindowPane : VsCompareWindowPane, IVsPersistDocData, IPersistFileFormat, IOleCommandTarget, IVsFindTarget
  {
    #region [Fields]

    /// <summary>
    /// Dispatcher taken from the constructor's provider. SetSite wraps it in a
    /// FolderCompareActionBinder and registers that wrapper under ActionDispatcher for the control
    /// to use.
    /// </summary>
    private readonly ActionDispatcher _actionDispatcher;
    private FolderCompareControl _folderCompareControl;
    /// <summary>
    /// The last search options and text are kept so Find can tell a new search from a repeated
    /// "find next".
    /// </summary>
    private uint _lastSearchOptions = 0;
    private string _lastSearchText = string.Empty;
    #endregion

    #region [Constructors]

    public VsFolderCompareWindowPane(IocServiceProvider serviceProvider)
      : base(serviceProvider)
    {
      _actionDispatcher = serviceProvider.GetService(typeof(ActionDispatcher)) as ActionDispatcher;
    }

    #endregion

    #region [Private Methods]

    private void OnFolderCompareControlDocumentNameChanged(object sender, EventArgs e)
    {
      // The caption is a formatted resource string that contains the document name. It is applied
      // to the frame that SetSite registered in the provider.
      string title = String.Format(ResourceStrings.ResolveString(-971272935), GetDocumentName());
      VsDocumentUtils.SetFrameItemCaption(GetServiceProvider().Resolve<IVsWindowFrame>(), title, true);
    }

    #endregion

    #region [Overridden properties]

    public override string GetDocumentName()
    {
      // Until SetSite creates the control there is no name, so an empty string is returned.
      return _folderCompareControl == null ? string.Empty : _folderCompareControl.DocumentName;
    }

    public string GetSourceFolder()
    {
      return _folderCompareControl.SourceFolder;
    }

    public string GetTargetFolder()
    {
      return _folderCompareControl.TargetFolder;
    }

    protected override string GetStatusText()
    {
      // Before the control exists, the status text and animation come from the base pane.
      return _folderCompareControl == null ? base.GetStatusText() : _folderCompareControl.Status;
    }

    protected override bool IsStatusAnimated()
    {
      return _folderCompareControl == null ? base.IsStatusAnimated() : _folderCompareControl.InProgress;
    }
    #endregion

    #region [Overridden methods]

    #region [IVsWindowPane]

    public override int ClosePane()
    {
      try
      {
        // The frame's document file is the same path that SetSite used as the ComparedArgsMap key.
        // Deleting it here removes the file that backed this document.
        string wrapperFilePath = VsDocumentUtils.GetFrameFilePath(GetServiceProvider().GetService(typeof(IVsWindowFrame)) as IVsWindowFrame);
        File.Delete(wrapperFilePath);

        // The handlers are detached before Dispose, so events raised during or after teardown no
        // longer reach this pane.
        _folderCompareControl.DocumentNameChanged -= OnFolderCompareControlDocumentNameChanged;
        _folderCompareControl.StatusChanged -= StatusControlChanged;
        _folderCompareControl.RequestUpdateUI -= RequestUpdateUIControl;

        _folderCompareControl.Dispose();

        // The base pane closes last. An exception at any earlier step skips the remaining steps,
        // is logged and reported, and yields E_FAIL.
        base.ClosePane();

      }
      catch (Exception exception)
      {
        Tracer.WriteError(exception);
        VsOperationFailedProvider.HandleException(exception);
        return VSConstants.E_FAIL;
      }

      return VSConstants.S_OK;
    }

    private void StatusControlChanged(object sender, EventArgs e)
    {
      // Frames are compared by reference. Status changes from a pane whose frame is not the active
      // frame are ignored.
      if ((object)GetServiceProvider().Resolve<ActiveFrameProvider>().GetActiveFrame() == (object)GetServiceProvider().Resolve<IVsWindowFrame>())
        SetInfo();
    }

    private void RequestUpdateUIControl(object sender, EventArgs e)
    {
      // Asks the shell to requery command state, which brings QueryStatus calls back to this pane.
      // The argument 0 requests a non-immediate update.
      IVsUIShell uiShell = GetServiceProvider().GetService(typeof(SVsUIShell)) as IVsUIShell;
      if (uiShell != null)
        uiShell.UpdateCommandUI(0);
    }

    public override int SetSite(IOleServiceProvider psp)
    {
      try
      {
        // Wraps the OLE provider so the hosting window frame can be fetched as a managed service.
        Microsoft.VisualStudio.Shell.ServiceProvider sp = new Microsoft.VisualStudio.Shell.ServiceProvider(psp);
        IVsWindowFrame vsDocFrame = sp.GetService(typeof(IVsWindowFrame)) as IVsWindowFrame;
        // These registrations must come before the control is built, because the control receives
        // this provider. ActionDispatcher is registered as the binder wrapper, and
        // IShortcutProvider is registered by type.
        GetServiceProvider().Add(typeof(IVsWindowFrame), vsDocFrame);
        GetServiceProvider().Add(typeof(VsFolderCompareWindowPane), this);
        GetServiceProvider().Add(typeof(ActionDispatcher), new FolderCompareActionBinder(_actionDispatcher));
        GetServiceProvider().Add(typeof(IShortcutProvider), typeof(ShortcutProvider));

        string wrapperFilePath = VsDocumentUtils.GetFrameFilePath(vsDocFrame);
        // The args were stored under the frame's file path before the pane was sited. The entry is
        // removed right after it is read, so each stored entry is used by one pane.
        ComparedArgs comparedArgs = ComparedArgsMap.Instance[wrapperFilePath];
        ComparedArgsMap.Instance.Remove(wrapperFilePath);

        _folderCompareControl = new FolderCompareControl(GetServiceProvider(), comparedArgs);
        _folderCompareControl.Dock = DockStyle.Fill;

        _folderCompareControl.DocumentNameChanged += OnFolderCompareControlDocumentNameChanged;
        _folderCompareControl.StatusChanged += StatusControlChanged;
        _folderCompareControl.RequestUpdateUI += RequestUpdateUIControl;

        Controls.Add(_folderCompareControl);
        
        DisposeContentPanel();

        TrialTooltipManager.AttachTooltip(this);
        
        return VSConstants.S_OK;
      }
      catch (Exception exception)
      {
        Tracer.WriteError(exception);
        VsOperationFailedProvider.HandleException(exception);
        return VSConstants.E_FAIL;
      }
    }

    #endregion

    #region [IOleCommandTarget]

    public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
    {
      try
      {
        // With no control or no dispatcher, the command is reported as not supported, and an
        // exception is reported as canceled.
        if (_folderCompareControl != null)
        {
          ActionDispatcher foldercompareCommander =
            _folderCompareControl.GetService(typeof(ActionDispatcher)) as ActionDispatcher;

          if (foldercompareCommander != null)
            return foldercompareCommander.Exec(_folderCompareControl.GetService(typeof(IActionService)) as IActionService,
              ref pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
        }        
      }
      catch (Exception exception)
      {
        VsOperationFailedProvider.HandleException(exception);
        return VSConstants.OLECMDERR_E_CANCELED;
      }

      return VSConstants.OLECMDERR_E_NOTSUPPORTED;
    }

    public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
    {
      try
      {
        if (_folderCompareControl != null)
        {
          // Only the first command in the array is checked. Save and Save As from the standard set
          // are answered here with only the supported flag and are not forwarded to the
          // dispatcher.
          if (pguidCmdGroup == VsMenus.guidStandardCommandSet97)
          {
            uint cmd = prgCmds[0].cmdID;
            if (cmd == (uint)VSConstants.VSStd97CmdID.SaveProjectItemAs || cmd == (uint)VSConstants.VSStd97CmdID.SaveProjectItem)
            {
              prgCmds[0].cmdf = (uint)OLECMDF.OLECMDF_SUPPORTED;
              return VSConstants.S_OK;
            }
          }

          ActionDispatcher foldercompareCommander =
            _folderCompareControl.GetService(typeof(ActionDispatcher)) as ActionDispatcher;

          if (foldercompareCommander != null)
            return foldercompareCommander.QueryStatus(_folderCompareControl.GetService(typeof(IActionService)) as IActionService,
              ref pguidCmdGroup, cCmds, prgCmds, pCmdText);
        }        
      }
      catch (Exception exception)
      {
        VsOperationFailedProvider.HandleException(exception);
        return VSConstants.OLECMDERR_E_CANCELED;
      }

      return VSConstants.OLECMDERR_E_NOTSUPPORTED;
    }

    #endregion

    #region [IVsPersistDocData exception handlers]

    /// <summary>
    /// The pane never reports unsaved changes, so the shell has nothing to prompt about when it
    /// closes.
    /// </summary>
    public override int IsDocDataDirty(out int isDirty)
    {
      isDirty = 0;

      // OK
      return VSConstants.S_OK;
    }

    public override int SaveDocData(VSSAVEFLAGS save, out string newFileName, out int cancelled)
    {
      // OK
      newFileName = null;
      // A save request is reported as cancelled, with no new file name.
      cancelled = 1;
      return VSConstants.S_OK;
    }

    #endregion

    #region [IPersistFileFormat implementation]

    public override int IsDirty(out int isDirty)
    {
      // OK
      isDirty = 0;
      return VSConstants.S_OK;
    }

    #endregion

    #region [IVsFindTarget implementation]

    public int Find(string pszSearch, uint grfOptions, int fResetStartPoint,
      IVsFindHelper pHelper, out uint pResult)
    {
      pResult = 0;

      if (_folderCompareControl.SearchHelper != null)
      {
        // Any change of text or options, or a reset request, restarts the search from the first
        // match. For example, searching "abc" and then "abd" sets IsFirstSearch again.
        if (_lastSearchText != pszSearch || _lastSearchOptions != grfOptions || fResetStartPoint != 0)
        {
          _lastSearchOptions = grfOptions;
          _lastSearchText = pszSearch;
          _folderCompareControl.SearchHelper.State.IsFirstSearch = true;
        }

        // Without a helper or a SearchHelper nothing is searched, and the method falls through to
        // E_NOTIMPL.
        if (pHelper != null)
        {   
          // The direction comes from the FR_Backwards bit of the options, and the callback decides
          // whether each comparison result matches.
          SearchResult searchResult = _folderCompareControl.SearchHelper.Find(false, (grfOptions & (uint)__VSFINDOPTIONS.FR_Backwards) == (uint)__VSFINDOPTIONS.FR_Backwards,
            delegate(FolderComparerResult result)
            {
              string value;
              
              // A result is matched on its source node name, or on its target name when only the
              // target exists. A result with neither node never matches.
              if (result.SourceNode != null)
                value = result.SourceNode.Name;
              else if (result.TargetNode != null)
                value = result.TargetNode.Name;
              else
                return false;
              
              uint matchCount;
              uint spanLength;
              string replacement;
              int found;

              // The name is passed as UTF-16 code units with start- and end-of-line flags, so it
              // is searched as a single whole line. For example, "Main.cs" is passed as 7 units
              // with length 7.
              pHelper.FindInText(pszSearch, string.Empty, grfOptions, (uint)(__VSFINDBUFFERFLAGS.VSFB_StartOfLine | __VSFINDBUFFERFLAGS.VSFB_EndOfLine), (uint)value.Length, value.Select(ch => (ushort)ch).ToArray(), out matchCount, out spanLength, out replacement, out found);

              return found != 0;
            });

          // On a match the control navigates to it and pResult becomes 1. When nothing matches,
          // pResult stays 0 but S_OK is still returned.
          if (searchResult != null)
          {
            _folderCompareControl.SearchHelper.GoTo(searchResult);
            pResult = 1;
          }

          return VSConstants.S_OK;
        }
      }

      return VSConstants.E_NOTIMPL;
    }

    public int GetCapabilities(bool[] pabImplemented, uint[] pdwCapabilities)
    {
      // Null or empty arrays are left untouched. Otherwise no extended capabilities are claimed,
      // and a fixed capability mask is reported.
      if (pabImplemented != null && pabImplemented.Length > 0)
      {
        pabImplemented[0] = false;
      }

      if (pdwCapabilities != null && pdwCapabilities.Length > 0)
      {
        pdwCapabilities[0] = 0x00000001 |
                             0x00000002 |
                             0x00000008 |
                             0x00001000 |
                             0x00002000 |
                             0x00010000 |
                             0x00100000 |
                             0x01000000;
      }

      return VSConstants.S_OK;
    }

    /// <summary>
    /// This and the other stub members succeed without doing anything, so the find UI gets no span,
    /// rectangle or saved state from this pane.
    /// </summary>
    public int GetCurrentSpan(TextSpan[] pSpan)
    {
      return VSConstants.S_OK;
    }

    public int GetFindState(out object ppvData)
    {
      ppvData = null;
      return VSConstants.S_OK;
    }

    public int GetMatchRect(RECT[] prc)
    {
      return VSConstants.S_OK;
    }

    public int GetProperty(uint propid, out object pvar)
    {
      pvar = null;

      // Only ids 0, 1, 3, 4, 5 and 6 are answered. Any other id returns E_NOTIMPL with pvar left
      // null.
      switch (propid)
      {
        case 0:
          pvar = GetDocumentName();
          break;
        case 5:
          pvar = GetServiceProvider().Resolve<IVsWindowFrame>();
          break;
        case 3:
        case 4:
          pvar = string.Empty;
          break;
        case 6:
          pvar = false;
          break;
        case 1:
          pvar = true;
          break;
        default:
          return VSConstants.E_NOTIMPL;
      }
      return VSConstants.S_OK;
    }

    public int GetSearchImage(uint grfOptions, IVsTextSpanSet[] paSpans, out IVsTextImage ppTextImage)
    {
      // Search images and replace are not offered, and their outputs are cleared before E_NOTIMPL
      // is returned.
      ppTextImage = null;
      return VSConstants.E_NOTIMPL;
    }

    public int MarkSpan(TextSpan[] pSpan)
    {
      return VSConstants.S_OK;
    }

    public int NavigateTo(TextSpan[] pSpan)
    {
      return VSConstants.S_OK;
    }

    public int NotifyFindTarget(uint notification)
    {
      return VSConstants.S_OK;
    }

    public int Replace(string pszSearch, string pszReplace, uint grfOptions, int fResetStartPoint,
      IVsFindHelper pHelper, out int pResult)
    {
      pResult = 0;
      return VSConstants.E_NOTIMPL;
    }

    public int SetFindState(object pvData)
    {
      return VSConstants.S_OK;
    }
    #endregion
    #endregion
  }
}
