using System;
using System.Collections.Generic;

namespace Devart.Shell.Compare.TreeViewEx
{
	/// <summary>
	/// A snapshot of a view's state (expanded nodes, focus, selection, column widths), keyed by
	/// node path so it can be put back after the nodes are rebuilt. Options chooses what is kept.
	/// </summary>
	public struct CurrentContext
	{
		[Flags]
		public enum SaveOptionsEnum
		{
			None = 0,
			Columns = 1,
			FocusedNode = 2,
			Selection = 4,
			TemporaryExpandedNodes = 8,
			ExpandedNodes = 16,
			IndentsInfo = 32,
			All = Columns | FocusedNode | Selection | TemporaryExpandedNodes | ExpandedNodes | IndentsInfo
		}

		public static CurrentContext Empty
		{
			get { return new CurrentContext(); }
		}

		public SaveOptionsEnum Options { get; set; }

		/// <summary>
		/// Whether the node owning the saved collection was expanded.
		/// </summary>
		public bool IsExpandedBaseNode { get; set; }

		internal HashSet<string> ExpandedPaths { get; set; }

		internal string FocusedPath { get; set; }

		internal List<string> SelectedPaths { get; set; }

		internal int[] ColumnWidths { get; set; }
	}
}
