using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>Compares changed lines word by word (identifiers split at their word boundaries).</summary>
	public class SymbolComparisonByWordAction : SymbolComparisonAction
	{
		public SymbolComparisonByWordAction(TextCompareControl compareControl)
			: base(compareControl, Devart.Shell.SymbolComparisonType.Pascal)
		{
		}
	}
}
