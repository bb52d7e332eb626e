// Stand-in for the QWhale.Syntax outline parser (third-party QWhale syntax library, not available
// here). It builds a tree of brace blocks: each "{ ... }" is a node named by the text before the
// brace; unbalanced braces are counted as errors on the root.
using System.Collections.Generic;
using System.Drawing;
using QWhale.Syntax.Lexer;
using QWhale.Syntax.Parsers;

namespace QWhale.Syntax
{
	public class SyntaxParser
	{
		private readonly LexParser lexer;
		private string text = string.Empty;
		private Tree tree = new Tree(new Node(string.Empty, Point.Empty));

		public SyntaxParser(LexParser lexer)
		{
			this.lexer = lexer;
		}

		public string Text
		{
			get { return this.text; }
			set { this.text = value ?? string.Empty; }
		}

		public ISyntaxTree SyntaxTree
		{
			get { return this.tree; }
		}

		public void ReparseText()
		{
			Node root = new Node(string.Empty, Point.Empty);
			Stack<Node> open = new Stack<Node>();
			open.Push(root);
			string head = string.Empty;
			Point headPos = Point.Empty;
			int lastLine = 0;
			this.lexer.SetText(this.text);
			while (this.lexer.NextToken() != -1)
			{
				LexToken kind = (LexToken)this.lexer.Token;
				string token = this.lexer.TokenString;
				lastLine = this.lexer.CurrentPosition.Y;
				if (kind == LexToken.Comment || kind == LexToken.XmlComment)
					continue;
				if (kind == LexToken.WhiteSpace)
				{
					if (head.Length > 0)
						head += " ";
					continue;
				}
				if (token == "{")
				{
					Node node = new Node(head.Trim(), head.Length > 0 ? headPos : this.lexer.CurrentPosition);
					open.Peek().Children.Add(node);
					open.Push(node);
					head = string.Empty;
				}
				else if (token == "}")
				{
					if (open.Count > 1)
						open.Pop().SetEnd(lastLine);
					else
						root.Errors++;
					head = string.Empty;
				}
				else if (token == ";")
					head = string.Empty;
				else
				{
					if (head.Length == 0)
						headPos = this.lexer.CurrentPosition;
					head += token;
				}
			}
			while (open.Count > 1)
			{
				open.Pop().SetEnd(lastLine);
				root.Errors++;
			}
			root.SetEnd(lastLine);
			this.tree = new Tree(root);
		}

		private sealed class Tree : ISyntaxTree
		{
			private readonly Node root;

			public Tree(Node root)
			{
				this.root = root;
			}

			public ISyntaxNode Root
			{
				get { return this.root; }
			}
		}

		private sealed class Node : ISyntaxNode
		{
			public readonly List<ISyntaxNode> Children = new List<ISyntaxNode>();
			public int Errors;
			private readonly string name;
			private readonly Point position;
			private int endLine;

			public Node(string name, Point position)
			{
				this.name = name;
				this.position = position;
				this.endLine = position.Y;
			}

			public void SetEnd(int line)
			{
				this.endLine = line;
			}

			public string Name { get { return this.name; } }
			public int ErrorCount { get { return this.Errors; } }
			public int ChildCount { get { return this.Children.Count; } }
			public IList<ISyntaxNode> ChildList { get { return this.Children; } }
			public Point Position { get { return this.position; } }
			public Size Size { get { return new Size(0, this.endLine - this.position.Y); } }
		}
	}
}
