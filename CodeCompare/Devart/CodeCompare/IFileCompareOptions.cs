namespace Devart.CodeCompare
{
	/// <summary>The file comparison options beyond the text comparison ones.</summary>
	public interface IFileCompareOptions
	{
		bool EnableStructureComparison { get; set; }

		bool PreventShowResultChoiceDialog { get; set; }
	}
}
