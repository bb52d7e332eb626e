/*
 * Turns each source line into a normalized line written to the writer, and fills the caller's
 * lists with brace-delimited block scopes and with the lines where a template declaration is
 * closed off. A new ScopeBuilder per call walks the lines in order: standalone keywords are cut
 * out, then NormalizeLine scans the characters, tracking quoted literals within a line and block
 * comments across lines. Braces outside literals and comments push and pop a stack of start lines,
 * and each pop records a scope.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Devart.FileCompare;

internal sealed class CSharpCtagsExecutor : CtagsExecutor
{
	protected override string GetLanguageOptions()
	{
		return "DNormalizer.exe";
	}

	protected override void BuildCtagsParserFile(TextWriter w, string[] originalStrings, List<Devart.Shell.TextCompare.BlockScope> scopes, List<int> classKeywordLine)
	{
		ScopeBuilder processor = new ScopeBuilder(scopes, classKeywordLine);
		processor.Process(w, originalStrings);
	}

	/// <summary>
	/// Both quote kinds open a literal, and the literal ends only at the same character that opened
	/// it.
	/// </summary>
	private static bool IsQuote(char c)
	{
	    return ('\"' == c) || ('\'' == c);
	}

	private static void AddScope(List<Devart.Shell.TextCompare.BlockScope> scopes, int startLine, int endLine)
	{
		scopes.Add(new Devart.Shell.TextCompare.BlockScope(startLine, endLine + 1));
	}

	/// <summary>
	/// Drops the first entry only when it equals currentLine; NormalizeLine passes character
	/// positions, so keyword hits passed over inside literals or comments are discarded.
	/// </summary>
	private static void RemoveClassKeyword(List<int> classKeywordLine, int currentLine)
	{
		if ((0 < classKeywordLine.Count) && (classKeywordLine[0] == currentLine))
		{
			classKeywordLine.RemoveAt(0);
		}//if
	}

	private sealed class ScopeBuilder
	{
		// Fields

		private readonly List<int> scopeStartingLines;

		private readonly List<Devart.Shell.TextCompare.BlockScope> scopes;

		private readonly List<int> classKeywordLine;

		/// <summary>
		/// Kept between NormalizeLine calls so that a block comment spanning lines is followed;
		/// quote tracking restarts with each line.
		/// </summary>
		private bool inMultiLineComment;

		/// <summary>
		/// Zero-based index of the line being normalized; after the loop it equals the number of
		/// lines.
		/// </summary>
		private int currentLineNumber;

		// Constructor

		public ScopeBuilder(List<Devart.Shell.TextCompare.BlockScope> scopes, List<int> classKeywordLine)
		{
			this.scopeStartingLines = new List<int>();
			this.scopes = scopes;
			this.classKeywordLine = classKeywordLine;
		}

		// Methods [public]

		public void Process(TextWriter w, string[] originalStrings)
		{
			while (this.currentLineNumber < originalStrings.Length)
			{
				string currentString = originalStrings[currentLineNumber];
				currentString = RemoveMatchingStringsSurroundedBy(currentString, "typename");
				currentString = RemoveMatchingStringsSurroundedBy(currentString, "__if_exists");
				currentString = RemoveMatchingStringsSurroundedBy(currentString, "__if_not_exists");
                currentString = RemoveMatchingStringsSurroundedBy(currentString, "__inline");
				currentString = RemoveMatchingStringsSurroundedBy(currentString, "inline");

				string normalizedString = this.NormalizeLine(currentString);
				w.WriteLine(normalizedString);
				currentLineNumber++;
			}//while

			w.Flush();

			// Braces still open after the last line become scopes whose end is one past the line
			// count.
			foreach (int startScopeLine in scopeStartingLines)
			{
				AddScope(this.scopes, startScopeLine, this.currentLineNumber);
			}//foreach
		}

		// Methods [private]

		private List<int> GetIndexesOfMatchedSurroundedStrings(string line, string match)
		{
			List<int> result = new List<int>();

			int matchStringLength = match.Length;

			int pos = 0;

			while (true)
			{
				pos = line.IndexOf(match, pos);

				if (pos < 0)
					break;

				// A hit counts only when neither neighbour is a letter, digit or underscore and a
				// character follows it, so "inline" is found at 0 in "inline int" but not in
				// "noinline x" or at the very end of a line.
				if (
					((pos == 0 || (pos > 0 && !IsValidIdentifierChar(line[pos - 1])))) && ((line.Length > pos + matchStringLength) && (!IsValidIdentifierChar(line[pos + matchStringLength]))))
				{
					result.Add(pos);
				}

				pos += matchStringLength;
			}//while

			return result;
		}

		private bool IsValidIdentifierChar(char c)
		{
			return Char.IsLetterOrDigit(c) || c == '_';
		}

		private string RemoveMatchingStringsSurroundedBy(string line, string match)
		{
			List<int> indexes = this.GetIndexesOfMatchedSurroundedStrings(line, match);

			if (indexes.Count == 0)
			{
				return line;
			}//if

			StringBuilder result = new StringBuilder(line);
			// Removing from the last index backwards keeps the earlier indexes valid: "inline
			// inline x" loses position 7, then 0, giving "  x".
			for (int i = indexes.Count - 1; i >= 0; i--)
			{
				result.Remove(indexes[i], match.Length);
			}//for i

			return result.ToString();
		}

		private string NormalizeLine(string line)
		{

			List<char> literals = new List<char>();

			char t;
			StringBuilder sb = new StringBuilder();

			char prev = '\0';
			// Output length at the last ')' outside literals, or -1; while it is set, a ';'
			// reached through only whitespace, '=', '0' or '/' turns the tail into an empty body.
			int rBeginIndex = -1;

			List<int> templateKWindexes = this.GetIndexesOfMatchedSurroundedStrings(line, "template");

			for (int index = 0; index < line.Length; index++)
			{
				t = line[index];

				if (literals.Count > 0)
				{
					RemoveClassKeyword(templateKWindexes, index);

					if (literals[literals.Count - 1] == t && prev != '\\')
					{
						literals.RemoveAt(literals.Count - 1);
					}
					else if (t == '\\' && prev == '\\')
					{
						// An escaped backslash does not escape the character after it.
						sb.Append(t);
						prev = '\0';
						continue;
					}//if
				}
				else if (inMultiLineComment)
				{
					RemoveClassKeyword(templateKWindexes, index);

					if (t == '/' && prev == '*')
					{
						inMultiLineComment = false;
					}//if
				}
				else
				{
					if (IsQuote(t))
					{
						rBeginIndex = -1;
						literals.Add(t);
					}
					else if (t == '*' && prev == '/')
					{
						sb.Append(t);
						inMultiLineComment = true;
						prev = '\0';
						continue;
					}
					else if (t == '/' && prev == '/')
					{
						// The first '/' was already appended, so "x; // y" becomes "x; /".
						break;
					}
					else if (rBeginIndex >= 0)
					{
						if (t == ';')
						{
							// Truncating to just after the ')' and skipping the ';' turns "void
							// F() = 0;" into "void F(){ }", recorded as a one-line scope.
							sb.Length = rBeginIndex + 1;
							sb.Append("{ }");
							AddScope(this.scopes, this.currentLineNumber, this.currentLineNumber);
							rBeginIndex = -1;
							prev = '\0';
							continue;
						}
						else if (!Char.IsWhiteSpace(t) && t != '=' && t != '0' && t != '/' ) 
						{
							rBeginIndex = -1;
						}//if (!Char.IsWhiteSpace(t) && t != '=' && t != '0' && t != '/')
					}
				}//else

				if (literals.Count <= 0 && !inMultiLineComment)
				{
					if (t == ')')
					{
						rBeginIndex = sb.Length;
					}
					else if (t == '{')
					{
						this.scopeStartingLines.Add(this.currentLineNumber);
					}
					else if (t == '}' && this.scopeStartingLines.Count > 0)
					{
						AddScope(this.scopes, this.scopeStartingLines[this.scopeStartingLines.Count - 1], this.currentLineNumber);
						this.scopeStartingLines.RemoveAt(this.scopeStartingLines.Count - 1);
					}//if

					if (t != '^')
					{
						// While a keyword index remains, the first ';' or '{' records the line; a
						// ';' goes in before '{', so "template<class T> class A {" becomes
						// "template<class T> class A ;{".
						if (templateKWindexes.Count > 0)
						{
							if (t == ';')
							{
								templateKWindexes.Clear();
								classKeywordLine.Add(this.currentLineNumber);
							}
							else if (t == '{')
							{
								sb.Append(';');
								classKeywordLine.Add(this.currentLineNumber); 
								templateKWindexes.Clear();
							}//if
						}//if (templateKWindexes.Count > 0)
						sb.Append(t);
					}//if (t != '^')
				}//if (literals.Count <= 0)
				else
				{
					sb.Append(t);
				}//else

				prev = t;
			}

			// A keyword with no later ';' or '{' on the line gets a ';' appended and its line
			// recorded.
			if (templateKWindexes.Count > 0)
			{
				sb.Append(';');
				classKeywordLine.Add(this.currentLineNumber);
			}

			return sb.ToString();
		}
	}
}
