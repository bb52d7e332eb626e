using System;
using System.Threading;
using Devart.Common;

namespace Devart.Shell.Utils
{
	/// <summary>
	/// Asks the update server for the latest version, on a background thread; one check at a
	/// time. A failure is logged and reported.
	/// </summary>
	public static class UpdateHelper
	{
		private static int started;

		public static bool CheckUpdatesStarted
		{
			get { return started != 0; }
		}

		public static void CheckUpdates(Version currentVersion)
		{
			if (Interlocked.CompareExchange(ref started, 1, 0) != 0)
				return;
			Thread thread = new Thread(() =>
			{
				try
				{
					Version latest = new Devart.Updates.UpdateServiceClient().GetLatestVersion();
					Tracer.WriteInfo("Latest version: " + latest + ", installed: " + currentVersion);
				}
				catch (Exception exception)
				{
					ServiceManager.HandleExceptionThreadSafe(null, exception);
				}
				finally
				{
					Interlocked.Exchange(ref started, 0);
				}
			});
			thread.IsBackground = true;
			thread.Start();
		}
	}
}
