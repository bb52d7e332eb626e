/*
 * Returns the matched index pairs of two integer sequences in ascending order. Match strips the
 * common prefix and suffix of a span, asks Bisect for a split point on the edit path of the rest,
 * and recurses on both halves. Prefix pairs are added before the recursion and suffix pairs after
 * it, which keeps the lists sorted. All calls share the result lists and one work budget; once the
 * budget is spent, Bisect returns false and the span it was given stays unmatched.
 */
using System.Collections.Generic;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// Finds a longest common subsequence of two integer sequences with Myers' O(ND) difference
	/// algorithm (linear space, split at the middle of the edit path). Equal numbers mean equal
	/// items, so lines and tokens are hashed to ids first.
	/// </summary>
	internal sealed class SequenceMatcher
	{
		private readonly int[] a;
		private readonly int[] b;
		private readonly List<int> matchesA = new List<int>();
		private readonly List<int> matchesB = new List<int>();
		/// <summary>
		/// Shared by every Bisect call in the recursion and never refilled.
		/// </summary>
		private long budget;

		private SequenceMatcher(int[] a, int[] b, long budget)
		{
			this.a = a;
			this.b = b;
			this.budget = budget;
		}

		/// <summary>
		/// Returns the matched index pairs in ascending order. When the work grows beyond
		/// <paramref name="budget"/> steps the remaining middle parts are left unmatched.
		/// </summary>
		public static void Match(int[] a, int[] b, long budget, out List<int> matchesA, out List<int> matchesB)
		{
			SequenceMatcher matcher = new SequenceMatcher(a, b, budget);
			matcher.Match(0, a.Length, 0, b.Length);
			matchesA = matcher.matchesA;
			matchesB = matcher.matchesB;
		}

		private void Add(int i, int j)
		{
			this.matchesA.Add(i);
			this.matchesB.Add(j);
		}

		private void Match(int aLo, int aHi, int bLo, int bHi)
		{
			while (aLo < aHi && bLo < bHi && this.a[aLo] == this.b[bLo])
			{
				Add(aLo, bLo);
				aLo++;
				bLo++;
			}
			// Keeps the old end so the suffix pairs can be added after the middle part is matched.
			int suffixEnd = aHi;
			while (aLo < aHi && bLo < bHi && this.a[aHi - 1] == this.b[bHi - 1])
			{
				aHi--;
				bHi--;
			}
			if (aLo < aHi && bLo < bHi)
			{
				int x, y;
				// The split must lie strictly inside the span, or a half would be as large as the
				// whole. For a span of 3 and 2 items, x + y must be from 1 to 4.
				if (Bisect(aLo, aHi, bLo, bHi, out x, out y) && x + y > 0 && x + y < aHi - aLo + bHi - bLo)
				{
					Match(aLo, aLo + x, bLo, bLo + y);
					Match(aLo + x, aHi, bLo + y, bHi);
				}
			}
			// For aHi = 5, suffixEnd = 7 and bHi = 4, this adds the pairs (5,4) and (6,5).
			for (int i = aHi; i < suffixEnd; i++)
				Add(i, bHi + (i - aHi));
		}

		/// <summary>Finds the point where the forward and backward edit paths meet.</summary>
		private bool Bisect(int aLo, int aHi, int bLo, int bHi, out int splitX, out int splitY)
		{
			int n = aHi - aLo;
			int m = bHi - bLo;
			// Half the largest edit distance, rounded up. The two paths meet within this many
			// steps.
			int maxD = (n + m + 1) / 2;
			int offset = maxD;
			int length = 2 * maxD + 2;
			int[] v1 = new int[length];
			int[] v2 = new int[length];
			for (int i = 0; i < length; i++)
			{
				v1[i] = -1;
				v2[i] = -1;
			}
			// A seed for diagonal 1, so that at d = 0 each path starts at x = 0.
			v1[offset + 1] = 0;
			v2[offset + 1] = 0;
			int delta = n - m;
			// With an odd delta the paths can only meet during a forward pass; with an even delta,
			// only during a backward pass.
			bool front = (delta % 2 != 0);
			int k1start = 0, k1end = 0, k2start = 0, k2end = 0;
			for (int d = 0; d < maxD; d++)
			{
				// A pass d costs 2d + 1, which is the number of diagonals the two loops visit.
				this.budget -= 2 * d + 1;
				if (this.budget < 0)
					break;
				for (int k1 = -d + k1start; k1 <= d - k1end; k1 += 2)
				{
					int k1Offset = offset + k1;
					int x1;
					if (k1 == -d || (k1 != d && v1[k1Offset - 1] < v1[k1Offset + 1]))
						x1 = v1[k1Offset + 1];
					else
						x1 = v1[k1Offset - 1] + 1;
					int y1 = x1 - k1;
					while (x1 < n && y1 < m && this.a[aLo + x1] == this.b[bLo + y1])
					{
						x1++;
						y1++;
					}
					v1[k1Offset] = x1;
					if (x1 > n)
						k1end += 2;
					else if (y1 > m)
						k1start += 2;
					else if (front)
					{
						// The backward diagonal that lies on the same line as forward diagonal k1.
						int k2Offset = offset + delta - k1;
						if (k2Offset >= 0 && k2Offset < length && v2[k2Offset] != -1)
						{
							// Converts the backward x into a forward x, so the two positions can
							// be compared.
							int x2 = n - v2[k2Offset];
							if (x1 >= x2)
							{
								splitX = x1;
								splitY = y1;
								return true;
							}
						}
					}
				}
				for (int k2 = -d + k2start; k2 <= d - k2end; k2 += 2)
				{
					int k2Offset = offset + k2;
					int x2;
					if (k2 == -d || (k2 != d && v2[k2Offset - 1] < v2[k2Offset + 1]))
						x2 = v2[k2Offset + 1];
					else
						x2 = v2[k2Offset - 1] + 1;
					int y2 = x2 - k2;
					// The backward path walks from the ends of both spans.
					while (x2 < n && y2 < m && this.a[aHi - x2 - 1] == this.b[bHi - y2 - 1])
					{
						x2++;
						y2++;
					}
					v2[k2Offset] = x2;
					if (x2 > n)
						k2end += 2;
					else if (y2 > m)
						k2start += 2;
					else if (!front)
					{
						int k1Offset = offset + delta - k2;
						if (k1Offset >= 0 && k1Offset < length && v1[k1Offset] != -1)
						{
							int x1 = v1[k1Offset];
							int y1 = offset + x1 - k1Offset;
							if (x1 >= n - x2)
							{
								splitX = x1;
								splitY = y1;
								return true;
							}
						}
					}
				}
			}
			splitX = 0;
			splitY = 0;
			return false;
		}
	}
}
