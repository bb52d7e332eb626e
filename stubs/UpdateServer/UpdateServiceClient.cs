// Stands in for the maker's update server (the web service that reports the latest released
// version). It cannot be reached from here, so every request fails.
using System;
using System.Net;

namespace Devart.Updates
{
	public sealed class UpdateServiceClient
	{
		public Version GetLatestVersion()
		{
			throw new WebException("The update server is not available.", WebExceptionStatus.ConnectFailure);
		}
	}
}
