/*
 * Builds a font from a family name and a size in points.
 */
using System.Drawing;

namespace Devart.Common
{
	public static class FontHelper
	{
		public static Font CreateFont(string familyName, float emSize)
		{
			return new Font(familyName, emSize);
		}
	}
}
