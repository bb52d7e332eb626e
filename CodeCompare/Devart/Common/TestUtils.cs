namespace Devart.Common
{
	/// <summary>Switches for testing the product by hand.</summary>
	public static class TestUtils
	{
		/// <summary>When set, Help throws, so that the error report path can be tried.</summary>
		public static bool TestErrorReports { get; set; }
	}
}
