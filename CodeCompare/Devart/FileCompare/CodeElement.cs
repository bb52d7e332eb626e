using System.Collections.Generic;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>
	/// One element of a code structure tree (namespace, type, member …): its description, its
	/// lines, its children, and what the structure comparison found for it.
	/// </summary>
	public class CodeElement
	{
		private readonly CodeElement parent;
		private readonly ElementDescriptionBase description;
		private readonly List<CodeElement> children = new List<CodeElement>();
		private readonly List<StructureResult> structureData = new List<StructureResult>();
		private BlockScope scope;
		private ComparisonState comparisonState = ComparisonState.Unknown;

		public CodeElement(CodeElement parent, ElementDescriptionBase description, BlockScope scope)
		{
			this.parent = parent;
			this.description = description;
			this.scope = scope;
		}

		public CodeElement Parent
		{
			get { return this.parent; }
		}

		public List<CodeElement> Children
		{
			get { return this.children; }
		}

		public ElementDescriptionBase Description
		{
			get { return this.description; }
		}

		public ElementType Type
		{
			get { return this.description.Type; }
		}

		public BlockScope Scope
		{
			get { return this.scope; }
			set { this.scope = value; }
		}

		/// <summary>Position among the parent's children (0 for the root).</summary>
		public int Index
		{
			get { return this.parent != null ? this.parent.children.IndexOf(this) : 0; }
		}

		public bool IsMoved { get; set; }

		public ComparisonState ComparisonState
		{
			get { return this.comparisonState; }
		}

		/// <summary>The aligned region pairs the structure comparison gave this element.</summary>
		public List<StructureResult> StructureData
		{
			get { return this.structureData; }
		}

		public List<StructureResult> GetScopeLinkInfo()
		{
			return this.structureData;
		}

		public List<StructureResult> kl()
		{
			return this.structureData;
		}

		public void kk(ComparisonState state)
		{
			this.comparisonState = state;
		}

		public int GetRelevance(CodeElement other)
		{
			return other == null ? 0 : this.description.GetRelevance(other.description);
		}
	}
}
