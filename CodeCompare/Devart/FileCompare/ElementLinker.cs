/*
 * Matches code elements of a source tree to similar elements of a target tree and returns the
 * pairs as a CodeElementMap. Link calls Map on the two roots, then throws the result away and
 * keeps only the root pair when the score is too low. Map records a parent pair and pairs its
 * children in up to three stages: a single-child shortcut, a pass over runs of equal names, and
 * relevance matching through Map2, either over whole lists or over sliding windows of
 * structureCompareThreshold elements. Map2 calls Map back for each pair it accepts, so the
 * recursion walks the whole tree and sums line-based match scores upward.
 */
namespace Devart.FileCompare
{
	using System;
	using System.Collections.Generic;
	using Microsoft.CodeAnalysis;

	public class ElementLinker
	{
		/// <summary>
		/// Both the window size of the windowed pass and the child count that both lists must
		/// exceed before that pass is used.
		/// </summary>
		private readonly int structureCompareThreshold;

		public ElementLinker(int structureCompareThreshold)
		{
			this.structureCompareThreshold = structureCompareThreshold;
		}

		/// <summary>
		/// For example Class and Struct are linkable, as are Property and Field; Method and
		/// Property are not.
		/// </summary>
		public static bool LinkableTypes(ElementType sourceType, ElementType targetType)
		{
			return
				sourceType == targetType
				|| (IsType(sourceType) && IsType(targetType))
				|| (IsMember(sourceType) && IsMember(targetType));
		}

		/// <summary>
		/// Two containers of the same type are always mapped, whatever their relevance; other pairs
		/// need linkable types and a positive relevance.
		/// </summary>
		public static bool ShouldMapSingle(ElementDescriptionBase source, ElementDescriptionBase target)
		{
			if (source.Type == target.Type && IsContainer(source.Type))
				return true;
			return LinkableTypes(source.Type, target.Type) && source.GetRelevance(target) > 0;
		}

		/// <summary>
		/// Outputs a set of key-value pairs according to how elements in one tree map to similar elements in another tree.
		/// </summary>
		public CodeElementMap Link(CodeElement sourceTree, CodeElement targetTree)
		{
			var result = new Dictionary<CodeElement, CodeElement>();
			int totalScore = this.Map(sourceTree, targetTree, result);
			// elementCount is the summed line span of the direct children of both roots, used as a
			// yardstick for the score.
			int elementCount = 0;
			foreach (var child in sourceTree.Children)
			{
				elementCount += child.Scope.EndLine - child.Scope.StartLine;
			}
			foreach (var child in targetTree.Children)
			{
				elementCount += child.Scope.EndLine - child.Scope.StartLine;
			}

			// The map is kept only if the score is at least a tenth of that span. Children
			// spanning 200 lines with a score of 15 give 150 < 200, so the fallback runs. The
			// fallback also empties both roots' Children lists and maps only the roots.
			if ((totalScore * 10) < elementCount || sourceTree.Children.Count == 0 || targetTree.Children.Count == 0)
			{
				result.Clear();
				sourceTree.Children.Clear();
				targetTree.Children.Clear();
				result.Add(sourceTree, targetTree);
			}

			return new CodeElementMap(result);
		}

		private static bool IsType(ElementType type)
		{
			return type == ElementType.Class || type == ElementType.Interface || type == ElementType.Struct || type == ElementType.Module;
		}

		private static bool IsMember(ElementType type)
		{
			return type == ElementType.Property || type == ElementType.Field;
		}

		private static bool IsContainer(ElementType type)
		{
			return type == ElementType.Class || type == ElementType.Namespace || type == ElementType.Enum
				|| type == ElementType.Interface || type == ElementType.Macro || type == ElementType.Module
				|| type == ElementType.NotSet || type == ElementType.Struct;
		}

		private int Map(CodeElement sourceParent, CodeElement targetParent, Dictionary<CodeElement, CodeElement> resultList)
		{
			// Dictionary.Add throws on a repeated key, so each source element may be mapped only
			// once during the recursion.
			resultList.Add(sourceParent, targetParent);
			List<CodeElement> sourceChildren = new List<CodeElement>(sourceParent.Children);
			List<CodeElement> targetChildren = new List<CodeElement>(targetParent.Children);

			int matchCount =
				  (sourceChildren.Count > 0 ? 0 : (sourceParent.Scope.EndLine - sourceParent.Scope.StartLine))
				+ (targetChildren.Count > 0 ? 0 : (targetParent.Scope.EndLine - targetParent.Scope.StartLine));

			if (sourceChildren.Count == 1 && targetChildren.Count == 1 && ShouldMapSingle(sourceChildren[0].Description, targetChildren[0].Description))
			{
				matchCount += this.Map(sourceChildren[0], targetChildren[0], resultList);
			}
			else
			{
				List<CodeElement> sortedS, sortedT;
				int lastSIndex, lastTIndex;
				Dictionary<CodeElement, CodeElement> extraMap = new Dictionary<CodeElement, CodeElement>();

				// Name pass: both copies are sorted by name and walked in step, advancing the side
				// with the smaller name. When the full names (Name, then PrefixName) are equal,
				// each side's run of equal names is matched by Map2 into extraMap.
				sortedS = new List<CodeElement>(sourceChildren);
				sortedS.Sort(byName);
				sortedT = new List<CodeElement>(targetChildren);
				sortedT.Sort(byName);

				int s = 0, t = 0;
				lastSIndex = 0;
				lastTIndex = 0;
				while (s < sortedS.Count && t < sortedT.Count)
				{
					int comp = byNameFull(sortedS[s], sortedT[t]);
					if (comp == 0)
					{
						this.Map2(popGroup(sortedS, ref s), popGroup(sortedT, ref t), extraMap, out lastSIndex, out lastTIndex, ref matchCount);
					}
					else if (comp < 0)
					{
						++s;
					}
					else if (comp > 0)
					{
						++t;
					}
				}

				// extraMap also holds nested pairs found by the recursion; those are not in the
				// child lists, so removing them from the lists does nothing.
				foreach (var pair in extraMap)
				{
					resultList.Add(pair.Key, pair.Value);
					sourceChildren.Remove(pair.Key);
					targetChildren.Remove(pair.Value);
				}

				// Windowed pass for large lists. Each round compares up to
				// structureCompareThreshold elements from each side. recalCompareStart moves each
				// window past the highest index matched in the previous round. The loop stops once
				// either window reaches the end of its list.
				if (sourceChildren.Count > this.structureCompareThreshold && targetChildren.Count > this.structureCompareThreshold)
				{
					int startSIdx = 0, startTIdx = 0;
					lastSIndex = -1;
					lastTIndex = -1;

					do
					{
						var newExtraMap = new Dictionary<CodeElement, CodeElement>();

						startSIdx = this.recalCompareStart(sourceChildren, startSIdx, lastSIndex, this.structureCompareThreshold);
						startTIdx = this.recalCompareStart(targetChildren, startTIdx, lastTIndex, this.structureCompareThreshold);

						// GetRange returns copies, so the sorting and removal inside Map2 do not
						// touch sourceChildren or targetChildren.
						this.Map2(sourceChildren.GetRange(startSIdx, this.getCompareCount(sourceChildren.Count, startSIdx, this.structureCompareThreshold))
							, targetChildren.GetRange(startTIdx, this.getCompareCount(targetChildren.Count, startTIdx, this.structureCompareThreshold))
							, newExtraMap
							, out lastSIndex
							, out lastTIndex
							, ref matchCount);

						foreach (var pair in newExtraMap)
						{
							resultList.Add(pair.Key, pair.Value);
						}

						if (startSIdx + this.structureCompareThreshold >= sourceChildren.Count)
							break;
					}
					while (startTIdx + this.structureCompareThreshold < targetChildren.Count);
				}
				else
					this.Map2(sourceChildren, targetChildren, resultList, out lastSIndex, out lastTIndex, ref matchCount);
			}

			return matchCount;
		}

		/// <summary>
		/// Repeats two steps until a list is empty or no candidates are left. First, each source
		/// takes the first target whose relevance reaches the source's relevance to itself, and
		/// matches with relevance above 10 are kept as candidates. Second, candidates are accepted
		/// greedily in sorted order. lastSIndex and lastTIndex end up as the highest Index among
		/// accepted pairs.
		/// </summary>
		private void Map2(
			List<CodeElement> sourceChildrenL
			, List<CodeElement> targetChildrenL
			, Dictionary<CodeElement, CodeElement> resultList
			, out int lastSIndex, out int lastTIndex
			, ref int matchCount)
		{
			sourceChildrenL.Sort(byName);
			targetChildrenL.Sort(byName);

			lastSIndex = 0;
			lastTIndex = 0;

			while (sourceChildrenL.Count > 0 && targetChildrenL.Count > 0)
			{
				List<ElementMatch> subMatches = new List<ElementMatch>();
				List<ElementMatch> cachedPairs = new List<ElementMatch>();
				int cacheIndex = 0;
				int sourceIndex = 0;
				while (sourceIndex < sourceChildrenL.Count && targetChildrenL.Count > 0)
				{
					Devart.Shell.Compare.ThreadCanceler.CheckCancel();

					CodeElement sourceChild = sourceChildrenL[sourceIndex];
					bool gotMatch = false;

					int sourceScore;
					sourceScore = sourceChild.Description.GetRelevance(sourceChild.Description);

					// using local match cache is only efficient if this list is really sorted
					int j = cacheIndex;
					// Targets are tried in a circle starting at cacheIndex, so each is visited
					// once. Because the lists are sorted by name, the next source usually matches
					// near where the previous one did.
					do
					{
						var pair = new ElementMatch(sourceChild, targetChildrenL[j]);
						if (pair.Relevance >= sourceScore)
						{
							gotMatch = true;
							lastSIndex = lastSIndex < pair.First.Index ? pair.First.Index : lastSIndex;
							lastTIndex = lastTIndex < pair.Second.Index ? pair.Second.Index : lastTIndex;
							matchCount += this.Map(pair.First, pair.Second, resultList);
							targetChildrenL.RemoveAt(j);
							// The matched target was removed from the end of the list, so the
							// search for the next source wraps back to 0.
							if (j >= targetChildrenL.Count)
							{
								cacheIndex = 0;
								break;
							}
							cacheIndex = j;
							// No need to go down since this node has matched.
							break;
						}
						if (pair.Relevance > 10)
						{
							subMatches.Add(pair);
						}
						++j;
						if (j >= targetChildrenL.Count)
						{
							j = 0;
						}
					}
					// went a complete cycle, no match
					while (j != cacheIndex);

					if (gotMatch)
					{
						sourceChildrenL.RemoveAt(sourceIndex);
					}
					else
					{
						cachedPairs.AddRange(subMatches);
						subMatches.Clear();
						checkCachedPairs(cachedPairs);
						++sourceIndex;
					}
				}

				if (cachedPairs == null || cachedPairs.Count == 0)
				{
					break;
				}

				// The sort puts the best candidates first (see CompareTo), so the greedy pass
				// below keeps the strongest pairs.
				cachedPairs.Sort();

				// refs maps each unmatched element to the positions of the candidates that use it,
				// so that accepting a pair can null out every rival candidate for either element.
				var refs = new Dictionary<CodeElement, List<int>>();

				foreach (var child in sourceChildrenL)
				{
					refs.Add(child, new List<int>());
				}
				foreach (var child in targetChildrenL)
				{
					refs.Add(child, new List<int>());
				}

				for (int i = 0; i < cachedPairs.Count; ++i)
				{
					List<int> l;
					if (refs.TryGetValue(cachedPairs[i].First, out l))
					{
						l.Add(i);
					}
					if (refs.TryGetValue(cachedPairs[i].Second, out l))
					{
						l.Add(i);
					}
				}

				for (int i = 0; i < cachedPairs.Count; ++i)
				{
					var pair = cachedPairs[i];
					// A null entry is a candidate already knocked out by an earlier accepted pair.
					if (pair == null)
					{
						continue;
					}

					List<int> idLs1, idLs2;
					if (!refs.TryGetValue(pair.First, out idLs1) || !refs.TryGetValue(pair.Second, out idLs2))
					{
						continue;
					}

					sourceChildrenL.Remove(pair.First);
					targetChildrenL.Remove(pair.Second);

					foreach (var id in idLs1)
					{
						cachedPairs[id] = null;
					}
					foreach (var id in idLs2)
					{
						cachedPairs[id] = null;
					}

					lastSIndex = lastSIndex < pair.First.Index ? pair.First.Index : lastSIndex;
					lastTIndex = lastTIndex < pair.Second.Index ? pair.Second.Index : lastTIndex;
					matchCount += this.Map(pair.First, pair.Second, resultList);
				}
			}
		}

		// filters the matched pairs if there are a lot
		private void checkCachedPairs(List<ElementMatch> p)
		{
			if (p.Count <= 100000)
			{
				return;
			}

			int avg = 0;
			foreach (ElementMatch ph in p)
			{
				avg += ph.Relevance;
			}

			avg /= p.Count;

			bool allEqual = true;
			int last = 0;
			for (int i = 0; i < p.Count; ++i)
			{
				int val = p[i].Relevance;
				if (val < avg)
				{
					p[i] = null;
					continue;
				}
				allEqual = allEqual && (last == 0 || last == val);
				last = val;
			}

			int ind = 0;
			for (int i = 0; i < p.Count; ++i)
			{
				var pair = p[i];
				if (pair == null)
				{
					continue;
				}
				p[ind] = pair;
				++ind;
			}

			if (allEqual)
				ind = System.Math.Min(ind, 50000);
			
			p.RemoveRange(ind, p.Count - ind);
		}

		/// <summary>
		/// Orders by Name and then by PrefixName; used to decide whether two elements belong to the
		/// same name group.
		/// </summary>
		private static int byNameFull(CodeElement one, CodeElement other)
		{
			var comp = one.Description.Name.CompareTo(other.Description.Name);
			if (comp == 0)
				comp = one.Description.PrefixName.CompareTo(other.Description.PrefixName);
			return comp;
		}

		/// <summary>
		/// Orders by Name and then by Index, so elements with equal names still sort in a stable,
		/// source-order way.
		/// </summary>
		private static int byName(CodeElement one, CodeElement other)
		{
			var comp = one.Description.Name.CompareTo(other.Description.Name);
			if (comp == 0)
				comp = one.Index.CompareTo(other.Index);
			return comp;
		}

		/// <summary>
		/// Returns the run of elements, starting at index, that are equal by byNameFull, and leaves
		/// index just past that run; for [A, A, B] from 0 it returns both A elements and index
		/// becomes 2.
		/// </summary>
		private static List<CodeElement> popGroup(List<CodeElement> list, ref int index)
		{
			List<CodeElement> res = new List<CodeElement>();
			res.Add(list[index]);
			while (index + 1 < list.Count)
			{
				if (byNameFull(list[index], list[index + 1]) != 0)
					break;
				res.Add(list[index + 1]);
				++index;
			}
			++index;
			return res;
		}

		/// <summary>
		/// The first round (lastPos &lt; 0) starts at 0. Later rounds start just after the element
		/// whose Index equals the last matched index, or at 0 if none is found. The start is then
		/// raised to about 95 percent of the previous window end, so that with start 0 and a window
		/// of 100 the next round starts near 95. That margin is used only if it stays within the
		/// list.
		/// </summary>
		private int recalCompareStart(List<CodeElement> data, int lastStart, int lastPos, int comparedCount)
		{
			if (lastPos < 0)
				return 0;

			int res = 0; // in the worst case, do a complete recompare

			for (int i = lastStart, toCheck = lastStart + this.getCompareCount(data.Count, lastStart, comparedCount); i < toCheck; ++i)
			{
				if (data[i].Index == lastPos)
				{
					res = i + 1;
					break;
				}
			}
			int margin = System.Math.Max(res, (int)((lastStart + comparedCount) * 0.95f));
			if (margin > data.Count)
				return res;
			return margin;
		}

		/// <summary>
		/// Window length capped by what remains; 250 elements from start 200 with a window of 100
		/// give 50.
		/// </summary>
		private int getCompareCount(int max, int lastStart, int comparedCount)
		{
			return System.Math.Min(max - lastStart, comparedCount);
		}


		// We only can compare source and target elements
		private sealed class ElementMatch : System.IComparable<ElementMatch>
		{
			public readonly int Relevance;
			public readonly int Penalty;
			public readonly CodeElement First;
			public readonly CodeElement Second;
			public ElementMatch(CodeElement source, CodeElement target)
			{
				this.First = source;
				this.Second = target;
				int score = source.GetRelevance(target);
				int indexDifference = 0;
				if (score > 5
					&& this.First.Description.Type == ElementType.Method
					&& this.Second.Description.Type == ElementType.Method)
				{
					int lsCount = this.First.Scope.EndLine - this.First.Scope.StartLine;
					int lrCount = this.Second.Scope.EndLine - this.Second.Scope.StartLine;

					if (lsCount > 20 && lrCount > 20)
					{
						int avg = score > 50 ? 60 : 5; // magic numbers
						if (lsCount > lrCount)
						{
							indexDifference = avg * lrCount / lsCount;
						}
						else
						{
							indexDifference = avg * lsCount / lrCount;
						}
						int extra = 25 - (score + indexDifference);
						if (extra > 0)
						{
							score += extra;
							indexDifference -= extra;
						}
					}
				}

				this.Relevance = score;
				this.Penalty = indexDifference;
			}

			public override string ToString()
			{
				return string.Format(StringTable.hz(1687581677), Relevance, this.First.Description.Name, this.Second.Description.Name);
			}

			/// <summary>
			/// Higher relevance sorts first, then higher penalty, then the smaller sum of the two
			/// indexes.
			/// </summary>
			public int CompareTo(ElementMatch other)
			{
				int res = -this.Relevance.CompareTo(other.Relevance);
				if (res == 0)
				{
					res = -this.Penalty.CompareTo(other.Penalty);
					// as a last resort:
					if (res == 0)
						res = (this.First.Index + this.Second.Index).CompareTo(other.First.Index + other.Second.Index);
				}
				return res;
			}
		}
	}
}
