using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Devart.Common.IoC;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace Devart.CodeCompare.Vs
{
  /// <summary>
  /// Editor factory that creates folder compare panes.
  /// </summary>
  [Guid(GuidString)]
  public sealed class VsFolderCompareEditorFactory : IVsEditorFactory
  {
    
#region [Private fields]

    private readonly IocServiceProvider _packageProvider;

#endregion  

#region [Public constants]

    /// <summary>
    /// <code>EFBFAC61-3FEA-4ef7-A858-700DA43B65C6</code>
    /// </summary>
    public const string GuidString = "EFBFAC61-3FEA-4ef7-A858-700DA43B65C6";

#endregion

#region [Constructors]

    /// <summary>
    /// Initializes a new instance of the <see cref="VsFolderCompareEditorFactory"/> class.
    /// </summary>
    /// <param name="packageProvider">Visual Studio .Net Package.</param>
    public VsFolderCompareEditorFactory(IocServiceProvider packageProvider)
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
    /// Instantiates a folder compare pane.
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

      pguidCmdUI = new Guid(ResourceStrings.ResolveString(-971275043));
      pbstrEditorCaption = String.Empty;

      try
      {
        // The same gate as the file compare factory applies: an existing, empty file directly in
        // the temp folder. Anything else is declined with VS_E_INCOMPATIBLEDOCDATA.
        if (!File.Exists(pszMkDocument) ||
            new FileInfo(pszMkDocument).Length > 0 ||
            Path.GetDirectoryName(pszMkDocument).Equals(Path.GetTempPath().TrimEnd('\\'), StringComparison.CurrentCultureIgnoreCase) == false)
        {
          return VSConstants.VS_E_INCOMPATIBLEDOCDATA;
        }
        else
        {
          VsFolderCompareWindowPane compareWindowPane = new VsFolderCompareWindowPane(_packageProvider);

          // One pane object is returned as both view and document data. Each call adds a COM
          // reference for the caller.
          ppunkDocView = Marshal.GetIUnknownForObject(compareWindowPane);
          ppunkDocData = Marshal.GetIUnknownForObject(compareWindowPane);

          // This factory routes commands through the menu command set guid, not the editor frame
          // guid.
          pguidCmdUI = CommandGuids.MenuCommandSetGuid;
        }

        return VSConstants.S_OK;
      }
      catch (Exception exception)
      {
        // Exceptions are reported and returned as E_FAIL rather than thrown across COM.
        VsOperationFailedProvider.HandleException(exception);
        return VSConstants.E_FAIL;
      }
    }

#endregion

  }
}
