using System;
using System.Drawing;

namespace Devart.Common
{
	/// <summary>
	/// Drawing calls that may fail for coordinates GDI+ cannot take; such a line is skipped.
	/// </summary>
	public static class DrawHelper
	{
		public static void SafeDrawLine(Graphics graphics, Pen pen, int x1, int y1, int x2, int y2)
		{
			try
			{
				graphics.DrawLine(pen, x1, y1, x2, y2);
			}
			catch (OverflowException)
			{
			}
			catch (ArgumentException)
			{
			}
		}
	}
}
