/*
 * Acts as a Visual Studio editor factory that opens a file compare window. CreateEditorInstance
 * accepts only a moniker naming an existing, empty file directly in the temp folder and returns
 * VS_E_UNSUPPORTEDFORMAT for anything else. An accepted call builds one VsFileCompareWindowPane
 * from the package's IoC provider.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Devart.Common;
using Devart.CodeCompare.Vs;
using Devart.Common.IoC;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using IServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
using System.IO;

namespace Devart.CodeCompare.Vs
{
	[Guid(GuidString)]
	public sealed class VsFileCompareEditorFactory : IVsEditorFactory
	{
		public const string GuidString = "E86560B4-C5D1-47f5-8150-D38496CDD676";
		private readonly IocServiceProvider packageProvider;

		public VsFileCompareEditorFactory(IocServiceProvider packageProvider)
		{
			this.packageProvider = packageProvider;
		}

		#region IVsEditorFactory Members
		public int SetSite(IServiceProvider psp)
		{
			return VSConstants.S_OK;
		}

		public int MapLogicalView(ref Guid rguidLogicalView, out string pbstrPhysicalView)
		{
			pbstrPhysicalView = null;    // initialize out parameter

			// we support only a single physical view
			if (VSConstants.LOGVIEWID_Primary == rguidLogicalView)
				return VSConstants.S_OK;        // primary view uses NULL as pbstrPhysicalView
			return VSConstants.E_NOTIMPL;   // you must return E_NOTIMPL for any unrecognized rguidLogicalView values
		}

		public int Close()
		{
			return VSConstants.S_OK;
		}

		[SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
		public int CreateEditorInstance(
				uint grfCreateDoc, string pszMkDocument, string pszPhysicalView, IVsHierarchy pvHier,
				uint itemid, IntPtr punkDocDataExisting, out IntPtr ppunkDocView, out IntPtr ppunkDocData,
				out string pbstrEditorCaption, out Guid pguidCmdUI, out int pgrfCDW)
		{
			// Initialize to null
			ppunkDocView = IntPtr.Zero;
			ppunkDocData = IntPtr.Zero;
			pgrfCDW = 0;
			// This factory's GUID is the fallback command UI, and these defaults are set before
			// the try, so a rejected or failed call returns zero pointers.
			pguidCmdUI = new Guid(GuidString);
			pbstrEditorCaption = string.Empty;

			try
			{
				// The backslash is trimmed because GetTempPath ends with one and GetDirectoryName
				// of a file in temp does not; a file in a subfolder of temp then fails the
				// equality and is rejected.
				if (!File.Exists(pszMkDocument) || new FileInfo(pszMkDocument).Length > 0
				    || !Path.GetDirectoryName(pszMkDocument).Equals(Path.GetTempPath().TrimEnd('\\'), StringComparison.CurrentCultureIgnoreCase))
					return VSConstants.VS_E_UNSUPPORTEDFORMAT;

				var docView = new VsFileCompareWindowPane(packageProvider);

				ppunkDocView = Marshal.GetIUnknownForObject(docView);
				// The same pane object is returned as both view and data, each as its own IUnknown
				// reference.
				ppunkDocData = Marshal.GetIUnknownForObject(docView);

				pguidCmdUI = GuidList.GuidFileCompareUIContext;
				return VSConstants.S_OK;
			}
			catch(Exception ex)
			{
				// Exceptions go to the shared handler, and the caller gets E_FAIL.
				VsOperationFailedProvider.HandleException(ex);
			}

			return VSConstants.E_FAIL;
		}
		#endregion
	}
}
