using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;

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

		/// <summary>The bold heading font of the product's dialogs.</summary>
		public static Font FontTahomaBold
		{
			get { return new Font("Tahoma", 8.25f, FontStyle.Bold); }
		}

		/// <summary>The running processes of this program (the current one included).</summary>
		public static List<Process> GetCurrentProcessInstances()
		{
			return new List<Process>(Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName));
		}

		/// <summary>Orders two byte arrays (null first) by their bytes, then by length.</summary>
		public static int Compare(byte[] x, byte[] y)
		{
			if (x == null || y == null)
				return (x == null ? 0 : 1) - (y == null ? 0 : 1);
			for (int i = 0; i < x.Length && i < y.Length; i++)
				if (x[i] != y[i])
					return x[i].CompareTo(y[i]);
			return x.Length.CompareTo(y.Length);
		}

		/// <summary>Opens a link of the maker's site; the campaign tag is not used here.</summary>
		public static void OpenDevartLink(string url, string campaign)
		{
			OpenLink(url);
		}
	}
}
