using System;
using System.Diagnostics;

namespace Devart.Common
{
	/// <summary>Small helpers of the shell.</summary>
	public static class MiscUtils
	{
		/// <summary>Opens a link with the system's handler; a failure is only logged.</summary>
		public static void OpenLink(string url)
		{
			try
			{
				Process.Start(url);
			}
			catch (Exception exception)
			{
				Tracer.WriteError(exception);
			}
		}

		/// <summary>Opens a link of the maker's site; the campaign tag is not used here.</summary>
		public static void OpenDevartLink(string url, string campaign)
		{
			OpenLink(url);
		}
	}
}
