using System.Collections.Generic;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>
	/// One node of the structure navigator: the element it shows, its comparison state, and the
	/// pane and line to go to when it is activated.
	/// </summary>
	public class NavigateItem
	{
		private readonly List<NavigateItem> children = new List<NavigateItem>();
		private CodeElement element;

		public List<NavigateItem> Children
		{
			get { return this.children; }
		}

		public string Text { get; set; }

		public int IconIndex { get; set; }

		public int StartLine { get; set; }

		public int OrderNumber { get; set; }

		public ComparisonState State { get; set; }

		public bool IsMoved { get; set; }

		public bool IsMerged { get; set; }

		/// <summary>The pane (by place) the item's line belongs to; None when it cannot be navigated.</summary>
		public UnitIndex OrdinalUnitIndex { get; set; }

		public void SetTreeItemInfo(CodeElement element)
		{
			this.element = element;
		}

		public CodeElement GetTreeItemInfo()
		{
			return this.element;
		}
	}
}
