/*
 * Loads as a Visual Studio package and answers inter-process requests about files and comparisons.
 * The constructor starts tracing and arranges for it to be finished when the main window is
 * destroyed. Unless VS runs hidden, Initialize starts the IPC listener, attaches two handlers and
 * then checks registry integrations. The external handler reports per-file state as combined flags
 * or hands compare requests to IpcHelper once the compare service is available, while the
 * self-call handler starts comparisons directly. Both answer NoResponse once the main window is
 * gone and InternalError after any exception.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using Devart.Common;
using Devart.Common.Ipc;
using Devart.CodeCompare.Vs;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using DIOC=Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Text.Classification;
using System.Drawing;
using Devart.Shell.Interfaces;
using Devart.Shell.Compare;

namespace Devart.CodeCompare.Ipc.Vs
{
	[Guid("f166fe7b-79a2-450a-92d8-7339424328d7")]
	[PackageRegistration(UseManagedResourcesOnly = true)]
	[ProvideMenuResource("Menus.ctmenu", 1)]
	[ProvideAutoLoad("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}")]
	public sealed class VsCodeCompareIpcPackage : Package
	{
		private static VsCodeCompareIpcPackage _package;
		public VsCodeCompareIpcPackage()
		{
			SafeInvoker.SetCurrentThreadAsMain();

			Tracer.Initialize(ProductPaths.UserAppDataFolder);
			Tracer.WriteInfo("Devart Code Compare IPC Plugin started.");
			// Tracing stays open until the main window is destroyed, when OnAppClose writes a last
			// entry and finishes it.
			AppCloseListener.Instance.MainWindowDestroy += OnAppClose;
		}

		private void OnAppClose(object sender, EventArgs e)
		{
			Tracer.WriteInfo("Devart Code Compare IPC Plugin in process of termination.");
			Tracer.Finish();
		}


		/// <summary>
		/// The two tables are indexed by item position, so at most four items can be reported and
		/// item i always maps to the i-th flag of each table.
		/// </summary>
		private static readonly IpcResult[] _accessResults = new[] { IpcResult.FirstFileNotAccessible, IpcResult.SecondFileNotAccessible, IpcResult.ThirdFileNotAccessible, IpcResult.FourthFileNotAccessible };
		private static readonly IpcResult[] _openedResults = new[] { IpcResult.FirstFileOpened, IpcResult.SecondFileOpened, IpcResult.ThirdFileOpened, IpcResult.FourthFileOpened };


		protected override void Initialize()
		{
			// In hidden mode Initialize returns before base.Initialize, so no listener or handler
			// is set up.
			if (VsUtils.IsHiddenMode())
				return;

			base.Initialize();

			IPCService.Instance.InitializeListener(ListenerType.Vs);

			IPCService.Instance.IpcCommandReceived += (sender, e) =>
			{
				// Once the IDE's main window is gone, requests get NoResponse rather than touching
				// services.
				if (!AppCloseListener.Instance.HasMainWindow)
				{
					e.Result = IpcResult.NoResponse;
					return;
				}

				try
				{
					e.Result = IpcResult.Success;
					switch (e.Command.CommandType)
					{
						case IpcCommandType.IsFileOpen:
							// Flags are OR'd onto Success; for example two items where the first
							// cannot be accessed and the second is in a project give Success |
							// FirstFileNotAccessible | SecondFileOpened, and items past the fourth
							// are ignored.
							int itemsMaxCount = Math.Min(e.Command.Items.Length, _accessResults.Length);
							IVsSolution2 vssolution = GetService(typeof(SVsSolution)) as IVsSolution2;
							for (int i = 0; i < itemsMaxCount; i++)
							{
								if (!string.IsNullOrEmpty(e.Command.Items[i].FileName))
								{
									// The path is made absolute and lower-cased before the
									// accessibility and project lookups.
									string filePath = Path.GetFullPath(e.Command.Items[i].FileName).ToLowerInvariant();
									
									// A file that is accessible but not in any project adds no
									// flag at all.
									if (!VsUtils.IsDocumentAccessible(vssolution, filePath))
									{
										e.Result |= _accessResults[i];
									}
									else if (IsDocumentInProject(filePath) == __VSDOCINPROJECT.DOCINPROJ_DocInProject)
									{
										e.Result |= _openedResults[i];
									}
								}
							}
							break;
						case IpcCommandType.CompareFiles:
							// A missing file compare service is reported as LicenseNotFound;
							// otherwise the command is handed to IpcHelper and the caller only
							// learns the operation started.
							if (GetService(typeof(VsFileCompareService)) is IFileCompareService)
							{
								IpcHelper.ProcessCommand(e.Command);
								e.Result = IpcResult.OperationStarted;
							}
							else
							{
								e.Result = IpcResult.LicenseNotFound;
							}
							break;
						case IpcCommandType.CompareFolders:
							if (GetService(typeof(VsFolderCompareService)) is IFolderCompareService)
							{
								IpcHelper.ProcessCommand(e.Command);
								e.Result = IpcResult.OperationStarted;
							}
							else
							{
								e.Result = IpcResult.LicenseNotFound;
							}
							break;
						default:
							e.Result = IpcResult.NoResponse;
							break;
					}
				}
				catch (Exception ex)
				{
					// An exception, including a failing HRESULT from IsDocumentInProject, replaces
					// any flags already collected with InternalError.
					VsOperationFailedProvider.HandleException(ex);
					e.Result = IpcResult.InternalError;
				}
			};

			IPCService.Instance.SelfCallCommandReceived += (sender, e) =>
			{
				if (!AppCloseListener.Instance.HasMainWindow)
				{
					e.Result = IpcResult.NoResponse;
					return;
				}

				try
				{
					switch (e.Command.CommandType)
					{
						case IpcCommandType.CompareFiles:
							// The as-cast passes null to IpcHelper when the service is not an
							// IFileCompareService; unlike the external handler, no LicenseNotFound
							// answer is produced here.
							IpcHelper.CompareFiles(e.Command, GetService(typeof(VsFileCompareService)) as IFileCompareService);
							e.Result = IpcResult.OperationStarted;
							break;
						case IpcCommandType.CompareFolders:
							IpcHelper.CompareFolders(e.Command, GetService(typeof(VsFolderCompareService)) as IFolderCompareService);
							e.Result = IpcResult.OperationStarted;
							break;
						default:
							e.Result = IpcResult.NoResponse;
							break;
					}
				}
				catch (Exception ex)
				{
					VsOperationFailedProvider.HandleException(ex);
					e.Result = IpcResult.InternalError;
				}
			};

			
			// The static field is set only after both handlers are attached; the integration check
			// runs last.
			_package = this;
			VCIntegrationHelper.CheckIntegrations();
		}

		private Color GetColor(string colorString, Color defaultColor)
		{
			Color color = defaultColor;
			if (!string.IsNullOrEmpty(colorString))
			{
				// Text such as "255, 128, 0" splits into three parts and becomes that RGB color;
				// "Red" takes the named-color path; "1,2" has two parts, is not a known name, and
				// leaves the default.
				string[] rgbComponents = colorString.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				if (rgbComponents.Length == 3)
				{
					int red, green, blue;
					if (int.TryParse(rgbComponents[0].Trim(), out red) && int.TryParse(rgbComponents[1].Trim(), out green) &&
						int.TryParse(rgbComponents[2].Trim(), out blue))
					{
						// Color.FromArgb throws ArgumentException for a component outside 0 to
						// 255.
						color = Color.FromArgb(red, green, blue);
					}
				}
				else
				{
					Color namedColor = Color.FromName(colorString);
					if (namedColor.IsKnownColor)
						color = namedColor;
				}
			}

			return color;
		}

		private DIOC.__VSDOCINPROJECT IsDocumentInProject(string fileName)
		{
			uint itemId;
			IVsUIHierarchy hier;
			Microsoft.VisualStudio.OLE.Interop.IServiceProvider ppSP;
			int pfOpen;
			// ThrowOnFailure turns a failing HRESULT into an exception; the out value pfOpen holds
			// the in-project status that is cast to __VSDOCINPROJECT.
			ErrorHandler.ThrowOnFailure((GetService(typeof(SVsUIShellOpenDocument)) as IVsUIShellOpenDocument).IsDocumentInAProject(fileName, out hier, out itemId, out ppSP, out pfOpen));
			return (DIOC.__VSDOCINPROJECT)pfOpen;
		}
	}
}
