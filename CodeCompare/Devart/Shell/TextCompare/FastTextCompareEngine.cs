/*
 * Compares two texts line by line, or two texts against a common base, and reports aligned block
 * pairs with in-line changes. Each CompareTexts call builds a Session per text pair. The Session
 * turns each text into a TextData (lines, characters the lexer marks as ignorable, normalized line
 * keys) and maps keys to integer ids shared by both sides, so line matching compares numbers.
 * CompareRegion matches the id sequences, and AddHunk turns each gap between matches into blocks.
 * The three-way form compares mine and theirs each against the base, then Merge groups their
 * changes by base lines, using SideCursor to map base lines back to each side. A Session copies
 * some properties into lexer options when it is created and reads the others from the engine as it
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Devart.Shell.Compare;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// The difference engine. Lines are normalized by the ignore options (the lexer of each text
	/// says which characters are comments or ignorable), hashed and matched with Myers'
	/// algorithm; each run of unmatched lines becomes a block pair. Changed lines can be paired by
	/// similarity, and changed blocks get in-line differences by words or by symbols.
	/// A run of unmatched lines that the options make equal (only ignored comments, spaces or line
	/// breaks differ) is still reported, as an Identical pair, so that the lines between two pairs
	/// always correspond one to one.
	/// </summary>
	public class FastTextCompareEngine : ITextCompareEngineEx
	{
		#region Constants

		/// <summary>
		/// LineBudget, InlineBudget and SimilarityBudget are the budget arguments that
		/// SequenceMatcher.Match receives for line matching, in-line matching and per-line
		/// similarity matching.
		/// </summary>
		private const long LineBudget = 100000000;
		private const long InlineBudget = 4000000;
		private const long SimilarityBudget = 20000;
		/// <summary>
		/// AddHunk pairs similar lines only when the gap's n * m is at most this, because
		/// PairSimilarLines fills two (n+1) by (m+1) tables; 200 by 200 lines qualifies, 201 by 200
		/// does not.
		/// </summary>
		private const int MaxSimilarityCells = 40000;
		/// <summary>
		/// GetSimilarity must reach this value for two lines to be paired, so they need at least
		/// half of their non-space characters in common.
		/// </summary>
		private const double SimilarityThreshold = 0.5;

		#endregion

		#region Fields

		private bool ignoreCase;
		private bool ignoreSpaces;
		private bool ignoreNewLines;
		private bool ignoreComments;
		private bool findSimilarLines;
		/// <summary>
		/// Any value other than None turns on in-line differences for Different pairs;
		/// CaseSensitiveAndPunctuationIgnored switches atoms from symbols to words.
		/// </summary>
		private SymbolComparisonType symbolComparison = SymbolComparisonType.CaseSensitive;

		#endregion

		#region Properties

		public bool IgnoreCase
		{
			get { return this.ignoreCase; }
			set { this.ignoreCase = value; }
		}

		public bool IgnoreSpaces
		{
			get { return this.ignoreSpaces; }
			set { this.ignoreSpaces = value; }
		}

		/// <summary>
		/// Read only by IsIgnorable and GetSignificantKeys: line matching still works line by line,
		/// and only the resulting gaps are checked with their lines joined.
		/// </summary>
		public bool IgnoreNewLines
		{
			get { return this.ignoreNewLines; }
			set { this.ignoreNewLines = value; }
		}

		public bool IgnoreComments
		{
			get { return this.ignoreComments; }
			set { this.ignoreComments = value; }
		}

		/// <summary>
		/// Read by AddHunk when it splits a changed gap into pairs of similar lines.
		/// </summary>
		public bool FindSimilarLines
		{
			get { return this.findSimilarLines; }
			set { this.findSimilarLines = value; }
		}

		public SymbolComparisonType SymbolComparison
		{
			get { return this.symbolComparison; }
			set { this.symbolComparison = value; }
		}

		#endregion

		#region Methods

		public ITextCompareResults CompareTexts(CompareTextInfo source, CompareTextInfo target)
		{
			Session session = new Session(this, source, target);
			TextCompareResults results = new TextCompareResults();
			// An empty text still has one line (see SplitLines), so both ranges are never empty
			// for whole texts.
			session.CompareRegion(0, session.Source.LineCount, 0, session.Target.LineCount, results);
			return results;
		}

		/// <summary>
		/// All regions share one Session, and with it one id table. Each region gets its own
		/// results and state.
		/// </summary>
		public void CompareTexts(CompareTextInfo source, CompareTextInfo target, List<StructureResult> regions)
		{
			Session session = new Session(this, source, target);
			foreach (StructureResult region in regions)
			{
				TextCompareResults results = new TextCompareResults();
				session.CompareRegion(region.SourceScope.StartLine, region.SourceScope.EndLine, region.TargetScope.StartLine, region.TargetScope.EndLine, results);
				region.Results = results;
				// A region is Identical when it has no pairs, or when all of its pairs are
				// Identical, including pairs whose only differences are ones the options ignore.
				region.State = HasChanges(results) ? ComparisonState.Modified : ComparisonState.Identical;
			}
		}

		/// <summary>
		/// Three-way comparison: mine and theirs are each compared with the base. A region of
		/// the base changed on one side only, or changed the same way on both sides, is no
		/// conflict; changes of both sides that overlap or touch in the base and differ are.
		/// </summary>
		public ThreeWayCompareResults CompareTexts(CompareTextInfo mine, CompareTextInfo baseText, CompareTextInfo theirs)
		{
			// The base is the target in both sessions, so base lines appear in TargetBlocks of
			// both results and each side text is the session's Source.
			Session mineSession = new Session(this, mine, baseText);
			Session theirsSession = new Session(this, theirs, baseText);
			TextCompareResults mineResults = new TextCompareResults();
			mineSession.CompareRegion(0, mineSession.Source.LineCount, 0, mineSession.Target.LineCount, mineResults);
			TextCompareResults theirsResults = new TextCompareResults();
			theirsSession.CompareRegion(0, theirsSession.Source.LineCount, 0, theirsSession.Target.LineCount, theirsResults);
			List<MergeBlock> blocks = Merge(mineSession.Source, mineResults, theirsSession.Source, theirsResults);
			return new ThreeWayCompareResults(mineResults, theirsResults, blocks);
		}

		/// <summary>
		/// Collects the non-identical base-side blocks of both sides, sorts them by base lines and
		/// clusters those that overlap or touch. Each cluster becomes one MergeBlock that carries
		/// the matching line ranges of mine, the base and theirs.
		/// </summary>
		private static List<MergeBlock> Merge(TextData mine, ITextCompareResults mineResults, TextData theirs, ITextCompareResults theirsResults)
		{
			List<ComparedBlock> changes = new List<ComparedBlock>();
			// Records which side each base block came from; membership is tested on the block
			// objects, which are distinct per result set.
			HashSet<ComparedBlock> theirsChanges = new HashSet<ComparedBlock>();
			for (int side = 0; side < 2; side++)
			{
				ITextCompareResults results = side == 0 ? mineResults : theirsResults;
				for (int i = 0; i < results.TargetBlocks.Count; i++)
				{
					ComparedBlock baseBlock = results.TargetBlocks[i];
					if (baseBlock.State == ComparisonState.Identical)
						continue;
					changes.Add(baseBlock);
					if (side == 1)
						theirsChanges.Add(baseBlock);
				}
			}
			// CompareTo orders by base start line, then by base end line, which the clustering
			// loop and both forward-only cursors need.
			changes.Sort();
			SideCursor mineCursor = new SideCursor(mineResults);
			SideCursor theirsCursor = new SideCursor(theirsResults);
			List<MergeBlock> blocks = new List<MergeBlock>();
			int k = 0;
			while (k < changes.Count)
			{
				int b0 = changes[k].Scope.StartLine;
				int b1 = changes[k].Scope.EndLine;
				HashSet<ComparedBlock> members = new HashSet<ComparedBlock>();
				bool hasMine = false, hasTheirs = false;
				// A change joins the cluster when it starts at or before the cluster's end, so
				// touching changes merge as well. For example, [3,5) and [5,6) become [3,6), and
				// an empty insertion point at 5 joins too. The first change always opens the
				// cluster.
				while (k < changes.Count && (members.Count == 0 || changes[k].Scope.StartLine <= b1))
				{
					members.Add(changes[k]);
					b1 = Math.Max(b1, changes[k].Scope.EndLine);
					if (theirsChanges.Contains(changes[k]))
						hasTheirs = true;
					else
						hasMine = true;
					k++;
				}
				// Both cursors move only forward, so each must be called once per cluster, in base
				// order.
				BlockScope mineScope = mineCursor.Pass(b0, b1, members);
				BlockScope theirsScope = theirsCursor.Pass(b0, b1, members);
				MergeBlockKind kind;
				if (!hasTheirs)
					kind = MergeBlockKind.MineOnly;
				else if (!hasMine)
					kind = MergeBlockKind.TheirsOnly;
				else if (SameLines(mine, mineScope, theirs, theirsScope))
					kind = MergeBlockKind.BothSame;
				else
				{
					// The flag goes on the shared result, so the blocks of both sides in each
					// member pair show as conflicting.
					kind = MergeBlockKind.Conflict;
					foreach (ComparedBlock member in members)
					{
						ComparedBlockResult result = member.Result as ComparedBlockResult;
						if (result != null)
							result.IsConflict = true;
					}
				}
				blocks.Add(new MergeBlock(mineScope, new BlockScope(b0, b1), theirsScope, kind));
			}
			return blocks;
		}

		/// <summary>
		/// Compares normalized keys rather than ids, because the two sessions build separate id
		/// tables. Lines that differ only in what the options ignore count as the same.
		/// </summary>
		private static bool SameLines(TextData first, BlockScope firstScope, TextData second, BlockScope secondScope)
		{
			if (firstScope.LineCount != secondScope.LineCount)
				return false;
			for (int i = 0; i < firstScope.LineCount; i++)
				if (first.Keys[firstScope.StartLine + i] != second.Keys[secondScope.StartLine + i])
					return false;
			return true;
		}

		private static bool HasChanges(ITextCompareResults results)
		{
			foreach (ComparedBlock block in results.SourceBlocks)
				if (block.State != ComparisonState.Identical)
					return true;
			return false;
		}

		/// <summary>
		/// IgnoreNewLines and FindSimilarLines are not lexer options; the Session reads them from
		/// the engine directly.
		/// </summary>
		private CodeLexicalParserOptions CreateLexerOptions()
		{
			CodeLexicalParserOptions options = new CodeLexicalParserOptions();
			options.IgnoreCase = this.ignoreCase;
			options.IgnoreSpaces = this.ignoreSpaces;
			options.IgnoreComments = this.ignoreComments;
			options.SymbolComparison = this.symbolComparison;
			return options;
		}

		#endregion

		#region TextData sub-class

		/// <summary>One compared text: its lines, the characters the options ignore, and line keys.</summary>
		private sealed class TextData
		{
			public readonly string Text;
			public readonly IList<ConflictBlock> Conflicts;
			public readonly List<int> LineStarts = new List<int>();
			public readonly List<int> LineEnds = new List<int>();
			/// <summary>
			/// One flag per character of Text; comments are flagged only with IgnoreComments, and
			/// Ignored lexems are always flagged.
			/// </summary>
			public readonly bool[] Ignored;
			/// <summary>
			/// Maps the start offset of each non-ignored compound token to its length; only
			/// symbol-mode atoms use it.
			/// </summary>
			public readonly Dictionary<int, int> Compounds = new Dictionary<int, int>();
			public string[] Keys;
			/// <summary>
			/// True for a line that holds ignored non-space characters and nothing visible, such as
			/// a line with only an ignored comment. A blank line is not included.
			/// </summary>
			public bool[] FullyIgnored;
			/// <summary>
			/// Filled by Session after both texts are built, so that equal keys on either side get
			/// equal ids.
			/// </summary>
			public int[] Ids;

			public TextData(CompareTextInfo info, CodeLexicalParserOptions options)
			{
				this.Text = info.Text;
				this.Conflicts = info.Conflicts;
				SplitLines();
				this.Ignored = new bool[this.Text.Length];
				// Without a lexer of its own, a text is read by TextLexicalParser.
				ILexicalParser lexer = info.LexicalParser ?? new TextLexicalParser();
				foreach (Lexem lexem in lexer.Parse(this.Text, options))
				{
					// Lexem ranges are clamped to the text before the flags are written.
					int start = Math.Max(0, lexem.Offset);
					int end = Math.Min(this.Text.Length, lexem.Offset + lexem.Length);
					if (lexem.Type == LexemType.Ignored || (options.IgnoreComments && lexem.Type == LexemType.Comment))
					{
						for (int i = start; i < end; i++)
							this.Ignored[i] = true;
					}
					else if (lexem.IsCompound && end > start)
						this.Compounds[start] = end - start;
				}
				BuildKeys(options);
			}

			public int LineCount
			{
				get { return this.LineStarts.Count; }
			}

			/// <summary>
			/// CR, LF and CRLF each end a line, and the break itself belongs to no line. The final
			/// line is always added. For example, "a\r\nb\n" gives starts 0, 3, 5 and ends 1, 4, 5:
			/// three lines, the last one empty.
			/// </summary>
			private void SplitLines()
			{
				int start = 0;
				int i = 0;
				while (i < this.Text.Length)
				{
					char ch = this.Text[i];
					if (ch == '\r' || ch == '\n')
					{
						this.LineStarts.Add(start);
						this.LineEnds.Add(i);
						i += (ch == '\r' && i + 1 < this.Text.Length && this.Text[i + 1] == '\n') ? 2 : 1;
						start = i;
					}
					else
						i++;
				}
				this.LineStarts.Add(start);
				this.LineEnds.Add(this.Text.Length);
			}

			private void BuildKeys(CodeLexicalParserOptions options)
			{
				this.Keys = new string[LineCount];
				this.FullyIgnored = new bool[LineCount];
				StringBuilder key = new StringBuilder();
				for (int line = 0; line < LineCount; line++)
				{
					key.Length = 0;
					bool hasIgnored = false;
					bool hasVisible = false;
					bool skipSpaces = false;
					bool separate = false;
					for (int i = this.LineStarts[line]; i < this.LineEnds[line]; i++)
					{
						char ch = this.Text[i];
						bool space = char.IsWhiteSpace(ch);
						if (this.Ignored[i])
						{
							// An ignored comment takes the spaces around it along.
							if (!space)
							{
								hasIgnored = true;
								skipSpaces = true;
								while (key.Length > 0 && char.IsWhiteSpace(key[key.Length - 1]))
									key.Length--;
							}
							separate = true;
							continue;
						}
						if (space && (options.IgnoreSpaces || skipSpaces))
						{
							separate = true;
							continue;
						}
						skipSpaces = false;
						if (!space)
							hasVisible = true;
						// Words that a skipped space kept apart stay apart.
						if (separate && key.Length > 0 && TextLexicalParser.IsWordChar(key[key.Length - 1]) && TextLexicalParser.IsWordChar(ch))
							key.Append(' ');
						separate = false;
						key.Append(options.IgnoreCase ? char.ToLowerInvariant(ch) : ch);
					}
					this.Keys[line] = key.ToString();
					this.FullyIgnored[line] = hasIgnored && !hasVisible;
				}
			}
		}

		#endregion

		#region SideCursor sub-class

		/// <summary>
		/// Walks the block pairs of one side (side text as source, base as target) in base order
		/// and maps base lines to side lines: between pairs, lines correspond one to one.
		/// </summary>
		private sealed class SideCursor
		{
			private readonly ITextCompareResults results;
			private int index;
			/// <summary>
			/// Number of lines to add to a base line to get the side line, for lines past the pairs
			/// already stepped over.
			/// </summary>
			private int delta;

			public SideCursor(ITextCompareResults results)
			{
				this.results = results;
			}

			/// <summary>Returns the side lines of base lines b0..b1 and moves past the pairs inside.</summary>
			public BlockScope Pass(int b0, int b1, HashSet<ComparedBlock> members)
			{
				IComparedBlocks baseBlocks = this.results.TargetBlocks;
				// Steps over every pair that ends at or before b0 and is not in the cluster,
				// including Identical pairs, whose line counts can differ when line breaks are
				// ignored.
				while (this.index < baseBlocks.Count && !members.Contains(baseBlocks[this.index]) && baseBlocks[this.index].Scope.EndLine <= b0)
					Step();
				int start = b0 + this.delta;
				// Steps through the cluster's members and any other pair that ends inside it. The
				// cluster's end therefore maps with the delta that holds after them. For example,
				// a member with base [3,6) and side [3,4) gives start 3, a delta of -2, and the
				// side scope [3,4).
				while (this.index < baseBlocks.Count && (members.Contains(baseBlocks[this.index]) || baseBlocks[this.index].Scope.EndLine <= b1))
					Step();
				return new BlockScope(start, b1 + this.delta);
			}

			private void Step()
			{
				// SourceBlocks and TargetBlocks are read at one index, because results.Add stores
				// the two blocks of a pair at the same position.
				this.delta += this.results.SourceBlocks[this.index].Scope.LineCount - this.results.TargetBlocks[this.index].Scope.LineCount;
				this.index++;
			}
		}

		#endregion

		#region Atom sub-class

		/// <summary>A unit of the in-line comparison: a word, a symbol or a compound token.</summary>
		private struct Atom
		{
			public int Line;
			/// <summary>
			/// Offset is an absolute index into the text, not a column.
			/// </summary>
			public int Offset;
			public int Length;
		}

		#endregion

		#region Session sub-class

		/// <summary>One comparison of two texts with the engine's options.</summary>
		private sealed class Session
		{
			private readonly FastTextCompareEngine engine;
			private readonly CodeLexicalParserOptions options;
			/// <summary>
			/// A single table serves line keys and atom texts alike. Ids run 0, 1, 2 in order of
			/// first appearance, and equal strings on either side get the same id.
			/// </summary>
			private readonly Dictionary<string, int> ids = new Dictionary<string, int>();
			public readonly TextData Source;
			public readonly TextData Target;

			public Session(FastTextCompareEngine engine, CompareTextInfo source, CompareTextInfo target)
			{
				this.engine = engine;
				this.options = engine.CreateLexerOptions();
				this.Source = new TextData(source, this.options);
				this.Target = new TextData(target, this.options);
				this.Source.Ids = GetIds(this.Source.Keys);
				this.Target.Ids = GetIds(this.Target.Keys);
			}

			private int GetId(string key)
			{
				int id;
				if (!this.ids.TryGetValue(key, out id))
				{
					id = this.ids.Count;
					this.ids.Add(key, id);
				}
				return id;
			}

			private int[] GetIds(string[] keys)
			{
				int[] result = new int[keys.Length];
				for (int i = 0; i < keys.Length; i++)
					result[i] = GetId(keys[i]);
				return result;
			}

			public void CompareRegion(int s0, int s1, int t0, int t1, TextCompareResults results)
			{
				// Ranges are clamped to the text, and an end before its start becomes an empty
				// range. For example, s0 = 5 and s1 = 3 gives [5,5).
				s0 = Clamp(s0, this.Source.LineCount);
				s1 = Math.Max(s0, Clamp(s1, this.Source.LineCount));
				t0 = Clamp(t0, this.Target.LineCount);
				t1 = Math.Max(t0, Clamp(t1, this.Target.LineCount));
				List<int> matchesA, matchesB;
				// Match works on slices, so the match indices are relative to s0 and t0.
				SequenceMatcher.Match(Slice(this.Source.Ids, s0, s1), Slice(this.Target.Ids, t0, t1), LineBudget, out matchesA, out matchesB);
				// A virtual match just past both ends flushes the trailing gap through the same
				// loop.
				matchesA.Add(s1 - s0);
				matchesB.Add(t1 - t0);
				int i = 0, j = 0;
				// With n = 3, m = 4, matchesA [0,2] and matchesB [0,3], only one gap is found,
				// source [1,2) against target [1,3). The sentinel (3,4) adds nothing because no
				// lines follow the last match.
				for (int k = 0; k < matchesA.Count; k++)
				{
					if (matchesA[k] > i || matchesB[k] > j)
						AddHunk(s0 + i, s0 + matchesA[k], t0 + j, t0 + matchesB[k], results);
					i = matchesA[k] + 1;
					j = matchesB[k] + 1;
				}
			}

			private static int Clamp(int line, int count)
			{
				return Math.Max(0, Math.Min(line, count));
			}

			private static int[] Slice(int[] array, int start, int end)
			{
				int[] result = new int[end - start];
				Array.Copy(array, start, result, 0, result.Length);
				return result;
			}

			private void AddHunk(int sa, int sb, int ta, int tb, TextCompareResults results)
			{
				// A whole gap that differs only in ignored text becomes a single Identical pair,
				// so the lines around it stay one to one.
				if (IsIgnorable(sa, sb, ta, tb))
				{
					AddBlock(sa, sb, ta, tb, ComparisonState.Identical, results);
					return;
				}
				int n = sb - sa;
				int m = tb - ta;
				// Needs lines on both sides and more than one line pair, since a 1 by 1 gap is
				// already a single Different pair.
				if (this.engine.findSimilarLines && n > 0 && m > 0 && n * m > 1 && n * m <= MaxSimilarityCells)
				{
					// For sa = 10, sb = 13, ta = 20, tb = 22 with the single pair (11,20), this
					// gives: LeftOnly [10,11) against [20,20), Different [11,12) against [20,21),
					// then Different [12,13) against [21,22).
					List<int> pairs = PairSimilarLines(sa, sb, ta, tb);
					int i = sa, j = ta;
					for (int k = 0; k < pairs.Count; k += 2)
					{
						if (pairs[k] > i || pairs[k + 1] > j)
							AddChange(i, pairs[k], j, pairs[k + 1], results);
						AddChange(pairs[k], pairs[k] + 1, pairs[k + 1], pairs[k + 1] + 1, results);
						i = pairs[k] + 1;
						j = pairs[k + 1] + 1;
					}
					if (sb > i || tb > j)
						AddChange(i, sb, j, tb, results);
				}
				else
					AddChange(sa, sb, ta, tb, results);
			}

			private void AddChange(int sa, int sb, int ta, int tb, TextCompareResults results)
			{
				ComparisonState state;
				// Callers never pass a range that is empty on both sides, so a range with an empty
				// source is RightOnly.
				if (sa < sb && ta < tb)
					state = ComparisonState.Different;
				else if (sa < sb)
					state = ComparisonState.LeftOnly;
				else
					state = ComparisonState.RightOnly;
				AddBlock(sa, sb, ta, tb, state, results);
			}

			private void AddBlock(int sa, int sb, int ta, int tb, ComparisonState state, TextCompareResults results)
			{
				// Both blocks share one result object, and partner blocks are found later by this
				// shared object.
				ComparedBlockResult result = new ComparedBlockResult(state);
				result.IsConflict = Overlaps(this.Source.Conflicts, sa, sb) || Overlaps(this.Target.Conflicts, ta, tb);
				ComparedBlock sourceBlock = new ComparedBlock(new BlockScope(sa, sb), result);
				ComparedBlock targetBlock = new ComparedBlock(new BlockScope(ta, tb), result);
				if (state == ComparisonState.Different && this.engine.symbolComparison != SymbolComparisonType.None)
					FindInlineDifferences(sa, sb, ta, tb, sourceBlock, targetBlock);
				results.Add(sourceBlock, targetBlock);
			}

			/// <summary>
			/// Uses half-open ranges. An empty block is an insertion point, and it counts when its
			/// point lies in a conflict: with conflict [4,8), points 4 and 5 count, but 8 does not.
			/// </summary>
			private static bool Overlaps(IList<ConflictBlock> conflicts, int start, int end)
			{
				foreach (ConflictBlock conflict in conflicts)
				{
					if (start < conflict.EndLine && conflict.StartLine < end)
						return true;
					if (start == end && conflict.StartLine <= start && start < conflict.EndLine)
						return true;
				}
				return false;
			}

			/// <summary>
			/// True when the lines differ only in what the options ignore: lines holding nothing
			/// but ignored comments are skipped, and with IgnoreNewLines the lines are joined.
			/// </summary>
			private bool IsIgnorable(int sa, int sb, int ta, int tb)
			{
				List<string> sourceKeys = GetSignificantKeys(this.Source, sa, sb);
				List<string> targetKeys = GetSignificantKeys(this.Target, ta, tb);
				// For example, "foo(a," followed by "b)" joins to "foo(a, b)", which equals the
				// single line "foo(a, b)".
				if (this.engine.ignoreNewLines)
				{
					return JoinLines(sourceKeys) == JoinLines(targetKeys);
				}
				if (sourceKeys.Count != targetKeys.Count)
					return false;
				for (int i = 0; i < sourceKeys.Count; i++)
					if (sourceKeys[i] != targetKeys[i])
						return false;
				return true;
			}

			/// <summary>
			/// Joins lines as if the line breaks were spaces: with IgnoreSpaces a space is kept
			/// only between two words.
			/// </summary>
			private string JoinLines(List<string> keys)
			{
				StringBuilder joined = new StringBuilder();
				foreach (string key in keys)
				{
					// key[0] always exists here, because JoinLines is called only with
					// IgnoreNewLines, and then GetSignificantKeys drops empty keys.
					if (joined.Length > 0 && (!this.options.IgnoreSpaces || (TextLexicalParser.IsWordChar(joined[joined.Length - 1]) && TextLexicalParser.IsWordChar(key[0]))))
						joined.Append(' ');
					joined.Append(key);
				}
				return joined.ToString();
			}

			private List<string> GetSignificantKeys(TextData data, int start, int end)
			{
				List<string> keys = new List<string>();
				for (int line = start; line < end; line++)
				{
					if (data.FullyIgnored[line])
						continue;
					string key = data.Keys[line];
					if (this.engine.ignoreNewLines)
					{
						key = key.Trim();
						if (key.Length == 0)
							continue;
					}
					keys.Add(key);
				}
				return keys;
			}

			#region Similar lines

			/// <summary>
			/// Pairs source and target lines in order so that the sum of the similarities of the
			/// pairs is the largest; only pairs at least SimilarityThreshold alike count. Returns
			/// the pairs as (source line, target line) entries.
			/// </summary>
			private List<int> PairSimilarLines(int sa, int sb, int ta, int tb)
			{
				int n = sb - sa;
				int m = tb - ta;
				// score[i, j] is the best total similarity over the first i source and j target
				// lines. choice holds 1 to skip a source line, 2 to skip a target line and 3 to
				// pair. Row 0 and column 0 stay zero, which ends the trace back.
				double[,] score = new double[n + 1, m + 1];
				byte[,] choice = new byte[n + 1, m + 1];
				for (int i = 1; i <= n; i++)
				{
					for (int j = 1; j <= m; j++)
					{
						score[i, j] = score[i - 1, j];
						choice[i, j] = 1;
						if (score[i, j - 1] > score[i, j])
						{
							score[i, j] = score[i, j - 1];
							choice[i, j] = 2;
						}
						double similarity = GetSimilarity(this.Source.Keys[sa + i - 1], this.Target.Keys[ta + j - 1]);
						// Ties keep the earlier choice, because each step replaces the current
						// value only when the new score is strictly greater.
						if (similarity >= SimilarityThreshold && score[i - 1, j - 1] + similarity > score[i, j])
						{
							score[i, j] = score[i - 1, j - 1] + similarity;
							choice[i, j] = 3;
						}
					}
				}
				List<int> pairs = new List<int>();
				int x = n, y = m;
				while (x > 0 && y > 0)
				{
					if (choice[x, y] == 3)
					{
						// Inserting at the front turns the backward trace into ascending order,
						// with absolute line numbers in alternating source and target entries.
						pairs.Insert(0, ta + y - 1);
						pairs.Insert(0, sa + x - 1);
						x--;
						y--;
					}
					else if (choice[x, y] == 1)
						x--;
					else
						y--;
				}
				return pairs;
			}

			/// <summary>
			/// The share of characters (white space aside) the two lines have in common:
			/// 2 * common / (length1 + length2).
			/// </summary>
			private static double GetSimilarity(string first, string second)
			{
				int[] a = ToCharIds(first);
				int[] b = ToCharIds(second);
				// Two lines with no non-space characters count as fully alike.
				if (a.Length + b.Length == 0)
					return 1.0;
				List<int> matchesA, matchesB;
				SequenceMatcher.Match(a, b, SimilarityBudget, out matchesA, out matchesB);
				// For example, "abcd" and "abxd" share 3 characters, so the similarity is 2 * 3 /
				// 8 = 0.75.
				return 2.0 * matchesA.Count / (a.Length + b.Length);
			}

			private static int[] ToCharIds(string text)
			{
				List<int> result = new List<int>(text.Length);
				foreach (char ch in text)
					if (!char.IsWhiteSpace(ch))
						result.Add(ch);
				return result.ToArray();
			}

			#endregion

			#region In-line differences

			private void FindInlineDifferences(int sa, int sb, int ta, int tb, ComparedBlock sourceBlock, ComparedBlock targetBlock)
			{
				List<Atom> sourceAtoms = GetAtoms(this.Source, sa, sb);
				List<Atom> targetAtoms = GetAtoms(this.Target, ta, tb);
				int[] a = GetAtomIds(this.Source, sourceAtoms);
				int[] b = GetAtomIds(this.Target, targetAtoms);
				List<int> matchesA, matchesB;
				SequenceMatcher.Match(a, b, InlineBudget, out matchesA, out matchesB);
				// Runs are dropped one at a time, because each removal changes how many characters
				// changed around the neighbouring runs.
				while (DropShortMatches(sourceAtoms, targetAtoms, matchesA, matchesB))
				{
				}
				AddInlineDifferences(this.Source, sourceAtoms, matchesA, sourceBlock.InlineDifferences);
				AddInlineDifferences(this.Target, targetAtoms, matchesB, targetBlock.InlineDifferences);
			}

			/// <summary>
			/// Unmatches a run of matched atoms that is no longer (in characters) than the changes
			/// on both of its sides, so that scattered letters two different words share are not
			/// shown as kept. Returns true when a run was dropped.
			/// </summary>
			private static bool DropShortMatches(List<Atom> sourceAtoms, List<Atom> targetAtoms, List<int> matchesA, List<int> matchesB)
			{
				// Runs of consecutive matches: start index into the match lists and length.
				List<int> runStarts = new List<int>();
				List<int> runEnds = new List<int>();
				for (int k = 0; k < matchesA.Count; k++)
				{
					if (k > 0 && matchesA[k] == matchesA[k - 1] + 1 && matchesB[k] == matchesB[k - 1] + 1)
						runEnds[runEnds.Count - 1] = k + 1;
					else
					{
						runStarts.Add(k);
						runEnds.Add(k + 1);
					}
				}
				for (int r = 0; r < runStarts.Count; r++)
				{
					int first = runStarts[r], last = runEnds[r] - 1;
					// The run length counts source characters. The changed counts take the larger
					// side between this run and the previous or next run, or the block's start or
					// end.
					int length = CountChars(sourceAtoms, matchesA[first], matchesA[last] + 1);
					int beforeA = r > 0 ? matchesA[runEnds[r - 1] - 1] + 1 : 0;
					int beforeB = r > 0 ? matchesB[runEnds[r - 1] - 1] + 1 : 0;
					int afterA = r + 1 < runStarts.Count ? matchesA[runStarts[r + 1]] : sourceAtoms.Count;
					int afterB = r + 1 < runStarts.Count ? matchesB[runStarts[r + 1]] : targetAtoms.Count;
					int changedBefore = Math.Max(CountChars(sourceAtoms, beforeA, matchesA[first]), CountChars(targetAtoms, beforeB, matchesB[first]));
					int changedAfter = Math.Max(CountChars(sourceAtoms, matchesA[last] + 1, afterA), CountChars(targetAtoms, matchesB[last] + 1, afterB));
					// Take source "abc" and target "xby", compared by symbols: the lone match "b"
					// has 1 character, with 1 changed on each side of it, so it is dropped. A run
					// at a block edge is kept when nothing changed beyond it.
					if (length <= changedBefore && length <= changedAfter)
					{
						matchesA.RemoveRange(first, last - first + 1);
						matchesB.RemoveRange(first, last - first + 1);
						return true;
					}
				}
				return false;
			}

			private static int CountChars(List<Atom> atoms, int start, int end)
			{
				int count = 0;
				for (int i = start; i < end; i++)
					count += atoms[i].Length;
				return count;
			}

			private bool ByWords
			{
				get { return this.engine.symbolComparison == SymbolComparisonType.CaseSensitiveAndPunctuationIgnored; }
			}

			/// <summary>
			/// By words: runs of letters, digits and underscores (punctuation and spaces are not
			/// compared). By symbols: every character that is not ignored, a compound token of the
			/// lexer counting as one unit.
			/// </summary>
			private List<Atom> GetAtoms(TextData data, int start, int end)
			{
				List<Atom> atoms = new List<Atom>();
				for (int line = start; line < end; line++)
				{
					int lineEnd = data.LineEnds[line];
					int i = data.LineStarts[line];
					while (i < lineEnd)
					{
						char ch = data.Text[i];
						int length = 1;
						int compoundLength;
						// Ignored characters never form atoms. Spaces are skipped in word mode or
						// with IgnoreSpaces; otherwise each space is an atom of its own.
						if (data.Ignored[i] || (char.IsWhiteSpace(ch) && (ByWords || this.options.IgnoreSpaces)))
						{
							i++;
							continue;
						}
						if (ByWords)
						{
							if (!TextLexicalParser.IsWordChar(ch))
							{
								i++;
								continue;
							}
							// A word ends at the first ignored or non-word character.
							while (i + length < lineEnd && !data.Ignored[i + length] && TextLexicalParser.IsWordChar(data.Text[i + length]))
								length++;
						}
						else if (data.Compounds.TryGetValue(i, out compoundLength))
							length = Math.Min(compoundLength, lineEnd - i);
						Atom atom = new Atom();
						atom.Line = line;
						atom.Offset = i;
						atom.Length = length;
						atoms.Add(atom);
						i += length;
					}
				}
				return atoms;
			}

			private int[] GetAtomIds(TextData data, List<Atom> atoms)
			{
				int[] result = new int[atoms.Count];
				for (int i = 0; i < atoms.Count; i++)
				{
					string text = data.Text.Substring(atoms[i].Offset, atoms[i].Length);
					// The case folding matches the line keys, so case-only changes are not shown
					// with IgnoreCase.
					result[i] = GetId(this.options.IgnoreCase ? text.ToLowerInvariant() : text);
				}
				return result;
			}

			/// <summary>
			/// Unmatched atoms become in-line differences; neighbouring unmatched atoms on one line
			/// form one run, with what lies between them.
			/// </summary>
			private static void AddInlineDifferences(TextData data, List<Atom> atoms, List<int> matches, IList<InlineDifference> differences)
			{
				bool[] matched = new bool[atoms.Count];
				foreach (int index in matches)
					matched[index] = true;
				int runLine = -1, runStart = 0, runEnd = 0;
				bool previousUnmatched = false;
				for (int i = 0; i < atoms.Count; i++)
				{
					Atom atom = atoms[i];
					if (matched[i])
					{
						previousUnmatched = false;
						continue;
					}
					// Adjacent unmatched atoms on one line merge into one run, which also covers
					// whatever lies between them. For example, on a line starting at offset 100,
					// unmatched atoms at 104 (3 characters) and 108 (2 characters) become one
					// difference at column 4 with length 6.
					if (previousUnmatched && atom.Line == runLine)
						runEnd = atom.Offset + atom.Length;
					else
					{
						if (runLine >= 0)
							differences.Add(new InlineDifference(runLine, runStart - data.LineStarts[runLine], runEnd - runStart));
						runLine = atom.Line;
						runStart = atom.Offset;
						runEnd = atom.Offset + atom.Length;
					}
					previousUnmatched = true;
				}
				if (runLine >= 0)
					differences.Add(new InlineDifference(runLine, runStart - data.LineStarts[runLine], runEnd - runStart));
			}

			#endregion
		}

		#endregion
	}
}
