/*
 * Classifies a QWhale outline node by its head text. A type keyword followed by a name gives an
 * enum, class or interface description that claims its children. A head with an opening
 * parenthesis after its first character gives a method description. A head naming if, for, while,
 * switch or catch gives null, and any other head an OtherDescription.
 */
using System.Collections.Generic;
using QWhale.Syntax;

namespace Devart.FileCompare
{
	/// <summary>
	/// Describes the outline nodes of Java and JavaScript: types (class, interface, enum), methods
	/// and functions (a head with parentheses), anything else as other.
	/// </summary>
	public class QWElementDescriptionFactory
	{
		private static readonly string[] typeWords = { "class", "interface", "enum" };

		public ElementDescriptionBase CreateElementDescription(ISyntaxNode node, out bool childrenCollected)
		{
			childrenCollected = false;
			string head = node.Name;
			if (string.IsNullOrEmpty(head))
				return null;
			string[] words = head.Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
			// Stopping at i + 1 < words.Length ensures a name follows the keyword, so a head that
			// ends in "class" falls through to the later checks.
			for (int i = 0; i + 1 < words.Length; i++)
			{
				if (System.Array.IndexOf(typeWords, words[i]) >= 0)
				{
					childrenCollected = true;
					string name = words[i + 1];
					if (words[i] == "enum")
						return new EnumDescription(name, GetAccess(words), node.Position.Y + 1);
					return words[i] == "class"
						? new ClassDescription(name, GetAccess(words), new List<string>(), false, node.Position.Y + 1, false)
						: new InterfaceDescription(name, GetAccess(words), new List<string>(), node.Position.Y + 1);
				}
			}
			int open = head.IndexOf('(');
			if (open > 0)
			{
				string[] before = head.Substring(0, open).Trim().Split(' ');
				string name = before[before.Length - 1];
				// When the last word before the parenthesis is "function", the word before it is
				// the name; if "function" stands alone, the whole text before the parenthesis is
				// used.
				if (name == "function" || name.Length == 0)
					name = before.Length > 1 ? before[before.Length - 2] : head.Substring(0, open);
				if (name == "if" || name == "for" || name == "while" || name == "switch" || name == "catch")
					return null;
				List<Parameter> parameters = new List<Parameter>();
				// With no closing parenthesis after the open one, the parameter list is empty.
				int close = head.IndexOf(')', open);
				string list = close > open ? head.Substring(open + 1, close - open - 1) : string.Empty;
				// Parameters keep only their trimmed text with an empty type: "(a, b)" gives a and
				// b, and blank entries such as "(a,)" are skipped.
				foreach (string parameter in list.Split(','))
					if (parameter.Trim().Length > 0)
						parameters.Add(new Parameter(string.Empty, parameter.Trim()));
				// Access comes from the words of the whole head; the return type is left empty.
				return new MethodDescription(name, GetAccess(words), string.Empty, parameters, false, false, false, false);
			}
			return new OtherDescription(head);
		}

		private static AccessType GetAccess(string[] words)
		{
			// The first access word found in the head wins; a head with none gives
			// AccessType.None.
			foreach (string word in words)
			{
				switch (word)
				{
					case "public": return AccessType.Public;
					case "protected": return AccessType.Protected;
					case "private": return AccessType.Private;
				}
			}
			return AccessType.None;
		}
	}
}
