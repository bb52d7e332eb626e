namespace Devart.Shell.Compare
{
	/// <summary>
	/// Opens a file comparison of the given items; the close handler runs when that comparison closes.
	/// </summary>
	public interface IFileCompareService
	{
		bool Compare(CodeCompareCloseHandler closeHandler, string sourceControl, ComparisonLayout comparisonLayout, bool noActivate, params ComparedItemInfo[] items);
	}
}
