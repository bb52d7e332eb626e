/*
 * Hosts the Visual Studio package that answers Code Compare IPC requests. The constructor starts
 * tracing and hooks IDE shutdown so tracing is finished then. InitializeAsync moves to the main
 * thread, stops early in hidden mode, starts the Visual Studio listener and subscribes two
 * handlers. One handler serves remote commands: it reports which files are open or in a project,
 * or forwards compare requests. The other handler runs file or folder comparisons for self calls.
 * Both handlers fail when the main window is gone and turn exceptions into InvalidParam;
 * integration registry entries are checked last.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Threading;

using Devart.Common;
using Devart.Common.Ipc;
using Devart.CodeCompare.Ipc.Vs.Resources;
using Devart.CodeCompare.Vs;
using Devart.Shell.Compare;

namespace Devart.CodeCompare.Ipc.Vs
{
  [ProvideMenuResource("Menus.ctmenu", 1)]
  [PackageRegistration(UseManagedResourcesOnly = true, AllowsBackgroundLoading = true)]
  [ProvideAutoLoad("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}", PackageAutoLoadFlags.BackgroundLoad)]
  [Guid("f166fe7b-79a2-450a-92d8-7339424328d7")]
  public sealed class VsCodeCompareIpcPackage : AsyncPackage
  {
    #region PackageArraysOfMemebers
    /// <summary>
    /// These are parallel arrays indexed by item position, so item 0 maps to the Tree1 flags
    /// through item 3 to the Tree4 flags; QueryIsOpen ignores any further items.
    /// </summary>
    static readonly IpcResult[] treeStarter = new IpcResult[] { IpcResult.ResultTree1Starter, IpcResult.ResultTree2Starter, IpcResult.ResultTree3Starter, IpcResult.ResultTree4Starter };
    static readonly IpcResult[] treeVcs = new IpcResult[] { IpcResult.ResultTree1UnderVCS, IpcResult.ResultTree2UnderVCS, IpcResult.ResultTree3UnderVCS, IpcResult.ResultTree4UnderVCS };
    #endregion
    #region Constructors
    public VsCodeCompareIpcPackage()
    {
      Tracer.Initialize(ProductPaths.UserAppDataFolder);
      Tracer.WriteInfo("VsCodeCompareIpcPackage constructor");

      //  subscribe on app destroy. This is used to call Tracer.Finish when IDE is closed
      AppCloseListener.Instance.MainWindowDestroy += new EventHandler(ApplicationClose);
    }
    #endregion

    protected override async Task InitializeAsync(CancellationToken cancellationToken, IProgress<ServiceProgressData> progress)
    {
      await this.JoinableTaskFactory.SwitchToMainThreadAsync(cancellationToken);
      // Must follow the switch to the main thread so that SafeInvoker records the UI thread as
      // main.
      SafeInvoker.SetCurrentThreadAsMain();
      
      // Commands are not executed in hidden mode
      if (VsUtils.IsHiddenMode())
        return;

      // Base initialization runs only outside hidden mode, after the thread switch.
      await base.InitializeAsync(cancellationToken, progress);

      // init Listener  
      IPCService.Instance.InitializeListener(ListenerType.VisualStudio);

      // subscribe to IPC command received events
      IPCService.Instance.IpcCommandReceived += delegate(object sender, IpcCommandEventArgs<IpcCommand, IpcResult> e)
      {
        // Once the main window is gone, every command is refused with ProcessFailed.
        if (!AppCloseListener.Instance.HasMainWindow)
        {
          e.Result = IpcResult.ProcessFailed;
          return;
        }

        try
        {
          e.Result = IpcResult.None;
          switch (e.Command.CommandType)
          {
            case IpcCommandType.QueryIsOpen:
              // Flags are ORed per item. Example: if item 0 is not accessible and item 1 is open
              // and in a project, the result is ResultTree1Starter | ResultTree2UnderVCS. Items
              // with empty names add nothing, so the result stays None.
              int count = Math.Min(e.Command.Items.Length, treeStarter.Length);
              IVsSolution2 vsSolution = GetService(typeof(SVsSolution)) as IVsSolution2;
              for (int i = 0; i < count; i++)
              {
                if (!string.IsNullOrEmpty(e.Command.Items[i].FileName))
                {
                  // Paths are made full and lowercased before the lookups; an invalid path throws,
                  // and the catch below reports that as InvalidParam.
                  string fn = Path.GetFullPath(e.Command.Items[i].FileName).ToLowerInvariant();
                  if (!VsUtils.IsDocumentAccessible(vsSolution, fn))
                  {
                    e.Result = e.Result | treeStarter[i];
                  }
                  else if (IsDocumentInProject(fn) == __VSDOCINPROJECT.DOCINPROJ_DocInProject)
                  {
                    e.Result = e.Result | treeVcs[i];
                  }
                }
              }
              break;
            case IpcCommandType.CompareFile:
              // The service is fetched only to test that it is available; when it is missing, the
              // command is reported as Busy and not processed.
              var fileService = GetService(typeof(VsFileCompareService)) as IFileCompareService;
              if (fileService != null)
              {
                IpcHelper.ProcessCommand(e.Command);
                e.Result = IpcResult.Success;
              }
              else
              {
                e.Result = IpcResult.Busy;
              }
              break;
            case IpcCommandType.CompareFolder:
              var folderService = GetService(typeof(VsFolderCompareService)) as IFolderCompareService;
              if (folderService != null)
              {
                IpcHelper.ProcessCommand(e.Command);
                e.Result = IpcResult.Success;
              }
              else
              {
                e.Result = IpcResult.Busy;
              }
              break;
            default:
              e.Result = IpcResult.ProcessFailed;
              break;
          }
        }
        catch (Exception ex)
        {
          // Any failure is handed to the shared handler, and the caller receives InvalidParam
          // instead of an exception.
          VsOperationFailedProvider.HandleException(ex);
          e.Result = IpcResult.InvalidParam;
        }
      };

      //  subscribe to IPC command received events from local computer
      IPCService.Instance.SelfCallCommandReceived += new IpcCommandEventHandler<IpcCommand, IpcResult>(OnSelfIpcCommandReceived);

      instance = this;

      // Runs on each package initialization that gets past hidden mode, after both IPC handlers
      // are wired.
      VCIntegrationHelper.CheckIntegrations();
    }

    private static VsCodeCompareIpcPackage instance;

    #region Support methods
    private void ApplicationClose(object sender, EventArgs e)
    {
      Tracer.WriteInfo("IDE is closing");
      // Closes the tracing that the constructor started; runs when the main window is destroyed.
      Tracer.Finish();
    }

    /// <summary>
    /// Occurs when external application invokes file or folder comparing (i.e. diff.exe /file1 /file2, diff.exe /folder1 /folder2)
    /// </summary>
    void OnSelfIpcCommandReceived(object sender, IpcCommandEventArgs<IpcCommand, IpcResult> e)
    {
      if (!AppCloseListener.Instance.HasMainWindow)
      {
        e.Result = IpcResult.ProcessFailed;
        return;
      }

      try
      {
        switch (e.Command.CommandType)
        {
          case IpcCommandType.CompareFile:
            // Self calls pass the looked-up service straight to IpcHelper and report Success
            // unless an exception is thrown.
            IpcHelper.CompareFiles(e.Command, GetService(typeof(VsFileCompareService)) as IFileCompareService);
            e.Result = IpcResult.Success;
            break;
          case IpcCommandType.CompareFolder:
            IpcHelper.CompareFolders(e.Command, GetService(typeof(VsFolderCompareService)) as IFolderCompareService);
            e.Result = IpcResult.Success;
            break;
          default:
            e.Result = IpcResult.ProcessFailed;
            break;
        }
      }
      catch (Exception ex)
      {
        VsOperationFailedProvider.HandleException(ex);
        e.Result = IpcResult.InvalidParam;
      }
    }

    /// <summary>
    /// Accepts either an "r,g,b" decimal triple or a known color name, and returns oldColor for
    /// anything else. Example: "255, 0, 0" gives red, "Red" gives the named color, and "1,2"
    /// returns oldColor. Components outside 0 to 255 make Color.FromArgb throw.
    /// </summary>
    Color FromStringToColor(string colorValue, Color oldColor)
    {
      Color resultColor = oldColor;
      if (!string.IsNullOrEmpty(colorValue))
      {
        // Empty entries are dropped, so "1,,2,3" still splits into three parts.
        string[] values = colorValue.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

        if (values.Length == 3)
        {
          int red, green, blue;
          if (int.TryParse(values[0].Trim(), out red)
            && int.TryParse(values[1].Trim(), out green)
            && int.TryParse(values[2].Trim(), out blue))
          {
            resultColor = Color.FromArgb(red, green, blue);
          }
        }
        else
        {
          Color color = Color.FromName(colorValue);
          if (color.IsKnownColor)
            resultColor = color;
        }
      }

      return resultColor;
    }

    private __VSDOCINPROJECT IsDocumentInProject(string fileName)
    {
      IVsUIShellOpenDocument openDoc = GetService(typeof(SVsUIShellOpenDocument)) as IVsUIShellOpenDocument;
      IVsUIHierarchy hier;
      uint pitemid; Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp; int pfphone;
      // ThrowOnFailure turns a failing HRESULT into an exception, which the QueryIsOpen catch maps
      // to InvalidParam; pfphone carries the __VSDOCINPROJECT value.
      ErrorHandler.ThrowOnFailure(openDoc.IsDocumentInAProject(fileName, out hier, out pitemid, out psp, out pfphone));
      return (__VSDOCINPROJECT)pfphone;
    }
    #endregion
  }
}
