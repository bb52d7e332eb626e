using System;
using System.Diagnostics;

namespace Devart.Common
{
	/// <summary>Small helpers of the shell.</summary>
	public static class MiscUtils
	{
		/// <summary>
		/// A (column, line) range whose end comes before its start: negative width or height.
		/// </summary>
		public static bool IsReversedRectangle(System.Drawing.Rectangle rectangle)
		{
			return rectangle.Width < 0 || rectangle.Height < 0;
		}

		/// <summary>The same range from its end to its start.</summary>
		public static System.Drawing.Rectangle ReverseRectangle(System.Drawing.Rectangle rectangle)
		{
			return new System.Drawing.Rectangle(rectangle.Right, rectangle.Bottom, -rectangle.Width, -rectangle.Height);
		}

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
