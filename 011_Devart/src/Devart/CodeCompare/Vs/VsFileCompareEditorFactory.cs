using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Devart.Common;
using Devart.Common.IoC;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
using Devart.Shell.Compare;

namespace Devart.CodeCompare.Vs
{
  /// <summary>
  /// Editor factory that creates file compare panes.
  /// </summary>
  [Guid(GuidString)]
  public sealed class VsFileCompareEditorFactory : IVsEditorFactory
  {
    #region [Private fields]

    private readonly IocServiceProvider _packageProvider;

    #endregion

    #region [Public constants]

    /// <summary>
    /// <code>E86560B4-C5D1-47f5-8150-D38496CDD676</code>
    /// </summary>
    public const string GuidString = "E86560B4-C5D1-47f5-8150-D38496CDD676";

    #endregion

    #region [Constructors]

    /// <summary>
    /// Initializes a new instance of the <see cref="VsFileCompareEditorFactory"/> class.
    /// </summary>
    /// <param name="packageProvider">Visual Studio .Net Package.</param>
    public VsFileCompareEditorFactory(IocServiceProvider packageProvider)
    {
      _packageProvider = packageProvider;
    }

    #endregion

    #region [IVsEditorFactory implementation]

    /// <summary>
    /// Called by the environment to initialize the factory with a pointer to the environment's
    /// OLE service provider interface.
    /// </summary>
    public int SetSite(IOleServiceProvider psp)
    {
      return VSConstants.S_OK;
    }

    /// <summary>
    /// Returns a physical view name corresponding to a logical view, where a logical view describes
    /// the user's intent (for example, code view, debug view, text view, or designer view).
    /// </summary>
    /// <param name="rguidLogicalView">A GUID representing the logical view.</param>
    /// <param name="pbstrPhysicalView">The name of the physical view corresponding to the logical
    /// view, to be used in the call to <see cref="IVsUIShellOpenDocument.OpenStandardEditor"/>, etc.
    /// (for example, "Form" or "Code").</param>
    public int MapLogicalView(ref Guid rguidLogicalView, out string pbstrPhysicalView)
    {
      pbstrPhysicalView = null;

      if (VSConstants.LOGVIEWID_Primary == rguidLogicalView)
        return VSConstants.S_OK;
      else
        return VSConstants.E_NOTIMPL;   // You should return NOTIMPL for any unrecognized logical views.
    }

    /// <summary>
    /// Releases all references held by the editor factory to the environment.
    /// </summary>
    public int Close()
    {
      return VSConstants.S_OK;
    }

    /// <summary>
    /// Instantiates a file compare pane.
    /// </summary>
    [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
    public int CreateEditorInstance(
        uint grfCreateDoc,
        string pszMkDocument,
        string pszPhysicalView,
        IVsHierarchy pvHier,
        uint itemid,
        IntPtr punkDocDataExisting,
        out IntPtr ppunkDocView,
        out IntPtr ppunkDocData,
        out string pbstrEditorCaption,
        out Guid pguidCmdUI,
        out int pgrfCDW)
    {
      ppunkDocView = IntPtr.Zero;
      ppunkDocData = IntPtr.Zero;
      pgrfCDW = 0;

      // Every out parameter is assigned before the try block, so the reject path and the failure
      // path still return defined values.
      pguidCmdUI = new Guid(ResourceStrings.ResolveString(-971268114));
      pbstrEditorCaption = String.Empty;

      try
      {
        // The factory accepts only an existing, empty file directly inside the temp folder. Any
        // other document gets VS_E_INCOMPATIBLEDOCDATA, so the environment can offer it to another
        // editor.
        if (!File.Exists(pszMkDocument) ||
            new FileInfo(pszMkDocument).Length > 0 ||
            Path.GetDirectoryName(pszMkDocument).Equals(Path.GetTempPath().TrimEnd('\\'), StringComparison.CurrentCultureIgnoreCase) == false)
        {
          return VSConstants.VS_E_INCOMPATIBLEDOCDATA;
        }
        else
        {
          ComparePane compareWindowPane = new ComparePane(_packageProvider);

          // The same pane serves as both document view and document data. Each
          // GetIUnknownForObject call adds a COM reference that is handed to the caller.
          ppunkDocView = Marshal.GetIUnknownForObject(compareWindowPane);
          ppunkDocData = Marshal.GetIUnknownForObject(compareWindowPane);

          // The command UI guid is replaced only when a pane was actually created.
          pguidCmdUI = CommandGuids.EditorFrameGuid;
        }

        return VSConstants.S_OK;
      }
      catch (Exception exception)
      {
        // Exceptions are reported and turned into E_FAIL so they do not cross the COM boundary.
        VsOperationFailedProvider.HandleException(exception);
        return VSConstants.E_FAIL;
      }
    }

    #endregion
  }
}
