using Devart.Common.Ipc;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Watches this application's main window for the IPC service.
	/// </summary>
	public sealed class AppCloseListener : AppCloseListenerBase
	{
		private static readonly AppCloseListener instance = new AppCloseListener();

		private AppCloseListener()
		{
		}

		public static AppCloseListener Instance
		{
			get { return instance; }
		}
	}
}
