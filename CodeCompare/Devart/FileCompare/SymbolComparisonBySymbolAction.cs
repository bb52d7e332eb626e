/*
 * Switches changed-line comparison to case-sensitive symbol comparison; all behaviour comes from
 * SymbolComparisonAction with that type.
 */
using Devart.Common.IoC;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	/// <summary>Compares changed lines character by character.</summary>
	public class SymbolComparisonBySymbolAction : SymbolComparisonAction
	{
		public SymbolComparisonBySymbolAction(TextCompareControl compareControl)
			: base(compareControl, Devart.Shell.SymbolComparisonType.CaseSensitive)
		{
		}
	}
}
