using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Devart.CodeCompare.Ipc;
using Devart.Common.Ipc;
using Devart.Shell;
using Devart.Shell.Compare;

namespace Devart.CodeCompare.Studio
{
	/// <summary>
	/// The app's end of the launcher: it listens as the standalone environment and opens the file
	/// and folder comparisons the launcher sends, through the app's compare services. IpcHelper
	/// answers FinishWait to the launcher when a comparison opens, or when it closes if the launcher
	/// waits.
	/// </summary>
	[Guid("3B0C6B52-5C36-4E0B-9E0D-6F4A7D2E9C18")]
	internal sealed class IpcStudioModule : IModule
	{
		public void Attach()
		{
			// Commands arrive on the pipe's threads and are handled on this (the UI) thread.
			SafeInvoker.SetCurrentThreadAsMain();
			ServiceManager.AddService(typeof(IFileCompareService), new StudioFileCompareService());
			ServiceManager.AddService(typeof(IFolderCompareService), new StudioFolderCompareService());
			IPCService.Instance.InitializeListener(ListenerType.Standalone);
			IPCService.Instance.IpcCommandReceived += this.OnIpcCommandReceived;
			IPCService.Instance.SelfCallCommandReceived += this.OnSelfCallCommandReceived;
		}

		public void SetupUI()
		{
		}

		public void Detach()
		{
			IPCService.Instance.IpcCommandReceived -= this.OnIpcCommandReceived;
			IPCService.Instance.SelfCallCommandReceived -= this.OnSelfCallCommandReceived;
			IPCService.Instance.FinalizeListener();
		}

		public IToolWindowControl CreateToolWindowControl(Guid persistenceSlot)
		{
			return null;
		}

		public object GetService(Type serviceType)
		{
			return null;
		}

		public object GetService(Guid serviceGuid)
		{
			return null;
		}

		/// <summary>
		/// Closes the active comparison; once none is left, the app's window closes.
		/// </summary>
		public void RequestCurrentTabToClose()
		{
			IDocumentWindow window = ServiceManager.Windows.ActiveDocumentWindow;
			if (window != null)
				window.Close();
			if (ServiceManager.Documents.Count == 0)
				this.ly();
		}

		/// <summary>
		/// The last comparison has closed: the app's window closes.
		/// </summary>
		public void ly()
		{
			Form mainWindow = ServiceManager.Windows.DialogOwner as Form;
			if (mainWindow != null)
				mainWindow.Close();
		}

		/// <summary>
		/// A compare command is accepted when the app has the matching compare service, and then
		/// runs after this answer (the launcher is waiting for it).
		/// </summary>
		private void OnIpcCommandReceived(object sender, IpcCommandEventArgs<IpcCommand, IpcResult> e)
		{
			bool hasService;
			switch (e.Command.CommandType)
			{
				case IpcCommandType.FileCompare:
					hasService = ServiceManager.TryGetService<IFileCompareService>() != null;
					break;
				case IpcCommandType.FolderCompare:
					hasService = ServiceManager.TryGetService<IFolderCompareService>() != null;
					break;
				default:
					e.Result = IpcResult.Failed;
					return;
			}
			if (hasService)
				IpcHelper.ProcessCommand(e.Command);
			e.Result = hasService ? IpcResult.Processed : IpcResult.NotSupported;
		}

		private void OnSelfCallCommandReceived(object sender, IpcCommandEventArgs<IpcCommand, IpcResult> e)
		{
			try
			{
				if (e.Command.CommandType == IpcCommandType.FileCompare)
					IpcHelper.CompareFiles(e.Command, ServiceManager.TryGetService<IFileCompareService>());
				else if (e.Command.CommandType == IpcCommandType.FolderCompare)
					IpcHelper.CompareFolders(e.Command, ServiceManager.TryGetService<IFolderCompareService>());
			}
			catch (Exception ex)
			{
				ServiceManager.HandleExceptionThreadSafe(this, ex);
			}
		}
	}
}
