using System;
using System.Drawing;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>
	/// Colours of the structure navigator: the text of an item shows its comparison state (added,
	/// removed, changed, moved), the selected row is highlighted. As a DiffPalette it is recoloured
	/// with the others and tells its views through Changed.
	/// </summary>
	public sealed class StructureNavigationPalette : DiffPalette
	{
		private static readonly StructureNavigationPalette instance = new StructureNavigationPalette();

		public static StructureNavigationPalette Instance
		{
			get { return instance; }
		}

		public Color GetForegroundColor(NavigateItem item, bool isSelected)
		{
			if (isSelected)
				return SystemColors.HighlightText;
			if (item == null)
				return SystemColors.WindowText;
			if (item.IsMoved)
				return Color.DarkViolet;
			switch (item.State)
			{
				case ComparisonState.LeftOnly: return Color.Firebrick;
				case ComparisonState.RightOnly: return Color.ForestGreen;
				case ComparisonState.Modified:
				case ComparisonState.Different:
				case ComparisonState.Some: return Color.RoyalBlue;
				default: return SystemColors.WindowText;
			}
		}

		public Color GetBackgroundColor(NavigateItem item, bool isSelected)
		{
			return isSelected ? SystemColors.Highlight : DiffPalette.Default.ChangedLine;
		}
	}
}
