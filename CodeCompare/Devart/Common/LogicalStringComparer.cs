/*
 * Walks both strings together, comparing digit runs whole as numbers and other characters one at a
 * time.
 */
using System;
using System.Collections.Generic;

namespace Devart.Common
{
	/// <summary>
	/// Natural ("logical") order of names: digit runs compare by value, the rest without regard
	/// to case, so "file2" sorts before "file10".
	/// </summary>
	public sealed class LogicalStringComparer : IComparer<string>
	{
		public static readonly LogicalStringComparer Instance = new LogicalStringComparer();

		int IComparer<string>.Compare(string x, string y)
		{
			return Compare(x, y);
		}

		public static int Compare(string x, string y)
		{
			if (x == null || y == null)
			{
				// Null sorts before any string, and two nulls are equal.
				return x == null ? (y == null ? 0 : -1) : 1;
			}

			int i = 0, j = 0;
			while (i < x.Length && j < y.Length)
			{
				if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
				{
					// Leading zeros are skipped but the last digit is kept, so "007" and "7"
					// compare equal and "000" reads as "0".
					int startX = i, startY = j;
					while (startX < x.Length - 1 && x[startX] == '0' && char.IsDigit(x[startX + 1])) startX++;
					while (startY < y.Length - 1 && y[startY] == '0' && char.IsDigit(y[startY + 1])) startY++;
					i = startX;
					j = startY;
					while (i < x.Length && char.IsDigit(x[i])) i++;
					while (j < y.Length && char.IsDigit(y[j])) j++;
					int lengthX = i - startX, lengthY = j - startY;
					// After the zeros are stripped, the longer run is the larger number: "file2"
					// against "file10" gives 1 digit against 2, so -1.
					if (lengthX != lengthY)
					{
						return lengthX < lengthY ? -1 : 1;
					}
					// For runs of equal length, ordinal digit order is numeric order.
					int digits = string.CompareOrdinal(x, startX, y, startY, lengthX);
					if (digits != 0)
					{
						return digits < 0 ? -1 : 1;
					}
				}
				else
				{
					int chars = string.Compare(x, i, y, j, 1, StringComparison.CurrentCultureIgnoreCase);
					if (chars != 0)
					{
						return chars < 0 ? -1 : 1;
					}
					i++;
					j++;
				}
			}
			// When one string runs out, the one with fewer characters left comes first, so "a"
			// sorts before "a1".
			return (x.Length - i).CompareTo(y.Length - j);
		}
	}
}
